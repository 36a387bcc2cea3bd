/*
 * Fills the low-power page of the standby wizard. When the page becomes visible it loads the fixed
 * standby wiring image and sets the table to a single row A1, with current-sense text chosen by
 * the wizard's instrument type and shunt. Hiding it calls an empty UpdateWizard.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using PowerLink;

namespace PowerStudio.Wizard
{
    /// <summary>
    /// Interaction logic for UcStandbyWizardLowPowerPage.xaml
    /// </summary>
    public partial class UcStandbyWizardLowPowerPage : UserControl
    {
        private ClsStandbyWizard myWizard;

        public UcStandbyWizardLowPowerPage(ClsStandbyWizard myW)
        {
            InitializeComponent();
            myWizard = myW;
        }

        private void LowPowerPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
             if (LowPowerPage.IsVisible)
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
            string SchematicsFileName = "/Images/Wizard/Standby_Wiring.png";
            StandbyInputPageImage.Source = new BitmapImage(new Uri(SchematicsFileName, UriKind.RelativeOrAbsolute));

            // Clearing first keeps exactly one row no matter how often the page is shown.
            ConnTable.Clear();
            ConnTable.AddToLeft("A1", UcConnTable.GetText(CurrentSense.DirectMeasure, myWizard.InstrumentType, myWizard.IsUsing1AShunt));
        }

        private void UpdateWizard()
        {

        }

    }
}
