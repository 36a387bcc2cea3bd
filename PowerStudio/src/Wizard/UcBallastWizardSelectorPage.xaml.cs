/*
 * Selector page of the ballast wizard. Checking the input, output or efficiency radio button
 * enables Next and records which wizard ID the wizard restarts with. Each time the page becomes
 * visible, the efficiency option is shown only for PM3000 or PM4000_PM6000 instruments with at
 * least two fitted channels. It is collapsed for every other type.
 */
using System.Windows;
using System.Windows.Controls;
using PowerLink;

namespace PowerStudio.Wizard
{
    /// <summary>
    /// Interaction logic for BallastSelectorPage.xaml
    /// </summary>
    public partial class UcBallastWizardSelectorPage : UserControl
    {
        #region Variables and Constructors

        /// <summary>
        /// Wizard object passed to the constructor. The page writes its Next and restart properties
        /// and reads the instrument type and identity from it.
        /// </summary>
        ClsBallastWizard myWizard;

        public UcBallastWizardSelectorPage(ClsBallastWizard myW)
        {
            InitializeComponent();
            myWizard = myW;
        }

        #endregion Variables and Constructors

        #region Control routines

        private void inputRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Each handler sets the same two properties, so checking another option overwrites the
            // earlier restart ID.
            myWizard.NextButtonEnabled = true;
            myWizard.RestartWithNewID = WizID.BallastInput;
        }

        private void outputRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            myWizard.NextButtonEnabled = true;
            myWizard.RestartWithNewID = WizID.BallastOutput;
        }

        private void efficiencyRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            myWizard.NextButtonEnabled = true;
            myWizard.RestartWithNewID = WizID.BallastEfficiency;
        }

        #endregion Control routines

        private void BallastSelectorPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // IsVisibleChanged fires on hiding as well as showing. Only the showing case re-checks
            // the instrument, so each visit uses its current type and channel count.
            if (this.BallastSelectorPage.IsVisible)
            {
                switch (myWizard.InstrumentType)
                {
                    case InstrumentType.PM3000:
                    case InstrumentType.PM4000_PM6000:
                        // With fewer than two fitted channels, the efficiency option is collapsed
                        // even on these instrument types.
                        if (myWizard.Instrument.PMIdentity.FittedChannels.Count >= 2)
                        {
                            efficiencyRadioButton.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            efficiencyRadioButton.Visibility = Visibility.Collapsed;
                        }
                        break;
                    case InstrumentType.PM2100:
                    case InstrumentType.PWRNODE:
                    case InstrumentType.PM6100_PM7100:
                    case InstrumentType.ND:
                    default:
                        efficiencyRadioButton.Visibility = Visibility.Collapsed;
                        break;
                }
            }
        }
    }
}
