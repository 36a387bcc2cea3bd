/*
 * The final wizard page. Each time it becomes visible, it loads a schematic image named by the
 * wizard and rebuilds a connection table from the wizard's input and output sensing settings.
 * Input rows go on the left and output rows on the right. Hiding the page calls UpdateWizard,
 * whose body is empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using PowerStudio.Logger;

namespace PowerStudio.Wizard
{
    /// <summary>
    /// Interaction logic for UcPWMDriveWizardUltimatePage.xaml
    /// </summary>
    public partial class UcPWMDriveWizardUltimatePage : UserControl
    {
        private ClsPWMDriveWizard myWizard;

        public UcPWMDriveWizardUltimatePage(ClsPWMDriveWizard myW)
        {
            InitializeComponent();
            myWizard = myW;
        }

        private void PWMDriveUltimatePage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (PWMDriveUltimatePage.IsVisible)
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
            // Update the image
            string src = "/Images/Wizard/" + myWizard.SchematicName();
            // Builds the URI from the "/Images/Wizard/" folder plus the wizard's schematic name,
            // accepting either a relative or an absolute form.
            PWMDriveUltimateImage.Source = new BitmapImage(new Uri(src, UriKind.RelativeOrAbsolute));

            // Update the connections
            ConnTable.Clear();
            // curT numbers the channel labels A1, A2 and so on. It is shared by both sides, so
            // output labels continue after the input ones. For example, three-phase input with
            // single-phase output gives A1 and A2 on the left, A3 on the right, and leaves curT at
            // 4.
            int curT = 1;
            if (myWizard.InputSensing != ClsPWMDriveWizard.SensingConfiguration.NoSensing)
            {
                // A three-phase group takes two channel rows and a single-phase group takes one,
                // all with the same connection text.
                if (myWizard.InputIs3Phase)
                {
                    ConnTable.AddToLeft("A" + curT++, UcConnTable.GetText(myWizard.InputSensing, myWizard.InstrumentType, myWizard.InputGroupIsUsing1AShunt));
                    ConnTable.AddToLeft("A" + curT++, UcConnTable.GetText(myWizard.InputSensing, myWizard.InstrumentType, myWizard.InputGroupIsUsing1AShunt));
                }
                else
                {
                    ConnTable.AddToLeft("A" + curT++, UcConnTable.GetText(myWizard.InputSensing, myWizard.InstrumentType, myWizard.InputGroupIsUsing1AShunt));
                }
            }
            // Output rows are added only after all input rows, which keeps the label numbering
            // continuous.
            if (myWizard.OutputSensing != ClsPWMDriveWizard.SensingConfiguration.NoSensing)
            {
                if (myWizard.OutputIs3Phase)
                {
                    ConnTable.AddToRight("A" + curT++, UcConnTable.GetText(myWizard.OutputSensing, myWizard.InstrumentType, myWizard.OutputGroupIsUsing1AShunt));
                    ConnTable.AddToRight("A" + curT++, UcConnTable.GetText(myWizard.OutputSensing, myWizard.InstrumentType, myWizard.OutputGroupIsUsing1AShunt));
                }
                else
                {
                    ConnTable.AddToRight("A" + curT++, UcConnTable.GetText(myWizard.OutputSensing, myWizard.InstrumentType, myWizard.OutputGroupIsUsing1AShunt));
                }
            }
            // The table is collapsed only when neither input nor output sensing adds a row.
            ConnTable.Visibility = curT > 1 ? Visibility.Visible : Visibility.Collapsed;

        }

        private void UpdateWizard()
        {

        }


    }
}
