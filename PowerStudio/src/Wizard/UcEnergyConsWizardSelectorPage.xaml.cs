using System.Windows;
using System.Windows.Controls;

namespace PowerStudio.Wizard
{
    /// <summary>
    /// Interaction logic for UcEnergyConsWizardSelectorPage.xaml
    /// </summary>
    public partial class UcEnergyConsWizardSelectorPage : UserControl
    {
        private ClsEnergyConsWizard myWizard;

        public UcEnergyConsWizardSelectorPage(ClsEnergyConsWizard myW)
        {
            InitializeComponent();
            myWizard = myW;
        }

        /// <summary>
        /// Choosing the test enables Next and makes the wizard restart as the energy consumption
        /// wizard.
        /// </summary>
        private void energyConsRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            myWizard.NextButtonEnabled = true;
            myWizard.RestartWithNewID = WizID.EnergyConsumption;
        }
    }
}
