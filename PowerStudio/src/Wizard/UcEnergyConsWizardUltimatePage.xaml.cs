/*
 * Fills the final page of the energy consumption wizard. When the page becomes visible it loads
 * the wiring schematic named by the wizard and lists one direct-measure current row per phase;
 * hiding it calls UpdateWizard, which does nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using PowerLink;

namespace PowerStudio.Wizard
{
    /// <summary>
    /// Interaction logic for EnergyConsWizardUltimatePage.xaml
    /// </summary>
    public partial class UcEnergyConsWizardUltimatePage : UserControl
    {
        private ClsEnergyConsWizard myWizard;

        public UcEnergyConsWizardUltimatePage(ClsEnergyConsWizard myW)
        {
            InitializeComponent();
            myWizard = myW;
        }

        private void EnergyConsUltimatePage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (EnergyConsUltimatePage.IsVisible)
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
            // schematic will be updated based on the connection done with secondar.
            string SchematicsFileName = "/Images/Wizard/" + myWizard.SchematicName();
            // The image path is relative and resolves against the application's resources.
            EnergyConsUltimateImage.Source = new BitmapImage(new Uri(SchematicsFileName, UriKind.RelativeOrAbsolute));

            // The table is cleared first so that showing the page again does not repeat rows.
            ConnTable.Clear();
            // The rows are labelled A1 upward: single phase gives one row, 3-phase 3-wire gives
            // two, and 3-phase 4-wire gives three.
            int i = 1;
            ConnTable.AddToLeft("A" + i++, UcConnTable.GetText(CurrentSense.DirectMeasure, myWizard.InstrumentType, myWizard.IsUsing1AShunt));
            if (myWizard.Is3Phase)
            {
                ConnTable.AddToLeft("A" + i++, UcConnTable.GetText(CurrentSense.DirectMeasure, myWizard.InstrumentType, myWizard.IsUsing1AShunt));

                if (myWizard.Is3Phase4Wire)
                {
                    ConnTable.AddToLeft("A" + i++, UcConnTable.GetText(CurrentSense.DirectMeasure, myWizard.InstrumentType, myWizard.IsUsing1AShunt));
                }
            }
        }

        private void UpdateWizard()
        {

        }

    }
}
