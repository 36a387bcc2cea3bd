/*
 * A wizard page where the user picks the PWM drive output or efficiency wizard. Checking either
 * radio button enables Next and records, on the shared wizard object, the wizard ID to restart
 * with. Each time the page becomes visible, it shows the efficiency option only for PX5_120 or
 * PX5_150 instruments with at least two fitted channels.
 */
using System.Windows;
using System.Windows.Controls;
using PowerLink;

namespace PowerStudio.Wizard
{
    /// <summary>
    /// Interaction logic for UcPWMDriveWizardSelectorPage.xaml
    /// </summary>
    public partial class UcPWMDriveWizardSelectorPage : UserControl
    {
        private ClsPWMDriveWizard myWizard;

        public UcPWMDriveWizardSelectorPage(ClsPWMDriveWizard myW)
        {
            InitializeComponent();
            myWizard = myW;
        }

        private void PWMDriveOutputRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            myWizard.NextButtonEnabled = true;
            myWizard.RestartWithNewID = WizID.PWMDriveOutput;
        }

        private void PWMDriveEfficiencyRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            myWizard.NextButtonEnabled = true;
            myWizard.RestartWithNewID = WizID.PWMDriveEfficiency;
        }

        private void PWMDriveSelectorPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs only when the page turns visible; hiding the page leaves the option's
            // visibility unchanged.
            if (PWMDriveSelectorPage.IsVisible)
            {
                switch (myWizard.InstrumentType)
                {
                    case InstrumentType.PX5_120:
                    case InstrumentType.PX5_150:
                        // For example, a PX5_150 with one fitted channel hides the efficiency
                        // choice.
                        if (myWizard.Instrument.PMIdentity.FittedChannels.Count >= 2)
                        {
                            PWMDriveEfficiencyRadioButton.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            PWMDriveEfficiencyRadioButton.Visibility = Visibility.Collapsed;
                        }
                        break;
                    case InstrumentType.PW3335:
                    case InstrumentType.processAnalyzer:
                    case InstrumentType.PWpro:
                    case InstrumentType.PWCA05:
                    // The named instrument types share the default branch, so every type other
                    // than the two PX5 models hides the efficiency option.
                    default:
                        PWMDriveEfficiencyRadioButton.Visibility = Visibility.Collapsed;
                        break;
                }
            }

        }

    }
}
