/*
 * Final wizard page, showing the connection schematic and a table of current inputs, rebuilt each
 * time the page becomes visible. UpdateWizard is empty, so hiding the page writes nothing back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using PowerLink;

namespace PowerStudio.Wizard
{
    /// <summary>
    /// Interaction logic for UcLedWizardUltimatePage.xaml
    /// </summary>
    public partial class UcLedWizardUltimatePage : UserControl
    {
        ClsLedWizard myWizard;

        public UcLedWizardUltimatePage(ClsLedWizard myW)
        {
            InitializeComponent();
            myWizard = myW;
        }

        void LEDInverterUltimatePage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (LEDInverterUltimatePage.IsVisible)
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
            // Update schematic
            string ImageName = "/Images/Wizard/" + myWizard.SchematicName();
            LEDInverterUltimateImage.Source = new BitmapImage(new Uri(ImageName, UriKind.RelativeOrAbsolute));

            // Update table
            ConnTable.Clear();

            // idx numbers the current inputs in order. LedInput gives A1 on the left, LedOutput
            // gives A1 on the right, and LedEfficiency gives A1 on the left and A2 on the right.
            int idx = 1;
            if (myWizard.WizardID == WizID.LedInput || myWizard.WizardID == WizID.LedEfficiency)
            {
                // The left column uses the input group's shunt flag and the right column uses the
                // output group's.
                ConnTable.AddToLeft("A" + (idx++), UcConnTable.GetText(CurrentSense.DirectMeasure, myWizard.InstrumentType, myWizard.InputGroupIsUsing1AShunt));
            }
            if (myWizard.WizardID == WizID.LedOutput || myWizard.WizardID == WizID.LedEfficiency)
            {
                ConnTable.AddToRight("A" + (idx++), UcConnTable.GetText(CurrentSense.DirectMeasure, myWizard.InstrumentType, myWizard.OutputGroupIsUsing1AShunt));
            }
        }

        private void UpdateWizard()
        {
        }
    }
}
