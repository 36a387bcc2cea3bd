using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace PowerStudio.Wizard
{
    /// <summary>
    /// Interaction logic for UcBallastWizardUltimatePage.xaml
    /// The last Ballast page: the schematic and the table of current connections.
    /// </summary>
    public partial class UcBallastWizardUltimatePage : UserControl
    {
        ClsBallastWizard myWizard;

        public UcBallastWizardUltimatePage(ClsBallastWizard myW)
        {
            InitializeComponent();
            myWizard = myW;
        }

        /// <summary>
        /// The page is rebuilt from the wizard each time it is shown, so changes made on earlier
        /// pages appear here.
        /// </summary>
        private void BallastUltimatePage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (BallastUltimatePage.IsVisible)
            {
                UpdatePage();
            }
            else
            {
                UpdateWizard();
            }
        }

        private void UpdatePage()
        {
            string imageFile = "/Images/Wizard/" + myWizard.SchematicName();
            BallastUltimateImage.Source = new BitmapImage(new Uri(imageFile, UriKind.RelativeOrAbsolute));

            ConnTable.Clear();

            // idx numbers the rows in order: the input on the left, then the output on the right.
            // The output is measured through the Ballast CT. A dual tube takes a second output
            // row when the wizard's app has a channel for it: two fitted channels for the output
            // alone, three for efficiency.
            int idx = 1;
            if (myWizard.WizardID == WizID.BallastInput || myWizard.WizardID == WizID.BallastEfficiency)
            {
                ConnTable.AddToLeft("A" + (idx++), UcConnTable.GetText(CurrentSense.DirectMeasure, myWizard.InstrumentType, myWizard.InputGroupIsUsing1AShunt));
            }
            if (myWizard.WizardID == WizID.BallastOutput || myWizard.WizardID == WizID.BallastEfficiency)
            {
                ConnTable.AddToRight("A" + (idx++), UcConnTable.GetText(CurrentSense.CurrentTransformer, myWizard.InstrumentType, myWizard.OutputGroupIsUsing1AShunt));

                int channelsNeeded = (myWizard.WizardID == WizID.BallastEfficiency) ? 3 : 2;
                if (myWizard.IsDualTube && (myWizard.Instrument.PMIdentity.FittedChannels.Count >= channelsNeeded))
                {
                    ConnTable.AddToRight("A" + (idx++), UcConnTable.GetText(CurrentSense.CurrentTransformer, myWizard.InstrumentType, myWizard.OutputGroupIsUsing1AShunt));
                }
            }
        }

        private void UpdateWizard()
        {
        }
    }
}
