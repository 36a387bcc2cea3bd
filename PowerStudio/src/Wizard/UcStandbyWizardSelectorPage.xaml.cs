/*
 * Backs a standby wizard page with two radio buttons: checking either one enables the Next button
 * on the ClsStandbyWizard passed in at construction and sets the wizard ID it restarts with,
 * low-power or full compliance.
 */
using System.Windows;
using System.Windows.Controls;

namespace PowerStudio.Wizard
{
    /// <summary>
    /// Interaction logic for UcStandbyWizardSelectorPage.xaml
    /// </summary>
    public partial class UcStandbyWizardSelectorPage : UserControl
    {
        private ClsStandbyWizard myWizard;

        public UcStandbyWizardSelectorPage(ClsStandbyWizard myW)
        {
            InitializeComponent();
            myWizard = myW;
        }

        /// <summary>
        /// Each handler overwrites RestartWithNewID, so the last button checked decides which
        /// wizard follows.
        /// </summary>
        private void lowPowerRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            myWizard.NextButtonEnabled = true;
            myWizard.RestartWithNewID = WizID.StandbyLowPower;
        }

        private void fullComplianceRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            myWizard.NextButtonEnabled = true;
            myWizard.RestartWithNewID = WizID.StandbyCompliance;
        }
    }
}
