/*
 * Lets the user choose which wizard to run: input, output or efficiency. Each radio button enables
 * Next and stores the matching WizID in the shared wizard's RestartWithNewID. When the page is
 * shown, the efficiency option appears only for Zimmer5A and Zimmer50A instruments with at least
 * two fitted channels. Hiding the page changes nothing.
 */
using System.Windows;
using System.Windows.Controls;
using PowerLink;

namespace PowerStudio.Wizard
{
    /// <summary>
    /// Interaction logic for UcLedWizardSelectorPage.xaml
    /// </summary>
    public partial class UcLedWizardSelectorPage : UserControl
    {
        ClsLedWizard myWizard;

        public UcLedWizardSelectorPage(ClsLedWizard myW)
        {
            this.InitializeComponent();
            myWizard = myW;
        }

        void inputRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            myWizard.NextButtonEnabled = true;
            // All three handlers set the same two wizard members and differ only in the WizID they
            // store.
            myWizard.RestartWithNewID = WizID.LedInput;
        }

        void outputRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            myWizard.NextButtonEnabled = true;
            myWizard.RestartWithNewID = WizID.LedOutput;
        }

        void efficiencyRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            myWizard.NextButtonEnabled = true;
            myWizard.RestartWithNewID = WizID.LedEfficiency;
        }

        /// <summary>
        /// Page is shown
        /// </summary>
        void LedSelectorPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // page is shown?
            if (LedSelectorPage.IsVisible)
            {
                // The option's visibility is worked out again on each showing, so it follows
                // whatever instrument is currently selected.
                switch (myWizard.InstrumentType)
                {
                    case InstrumentType.Zimmer5A:
                    case InstrumentType.Zimmer50A:
                        // check how many channels are installed
                        if (myWizard.Instrument.PMIdentity.FittedChannels.Count >= 2)
                        {
                            // 2 or more channels installed, efficiency testing is possible
                            efficiencyRadioButton.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            // only one channel, no efficiency testing is possible
                            efficiencyRadioButton.Visibility = Visibility.Collapsed;
                        }
                        break;
                    // Every other instrument type hides the efficiency option, whatever its
                    // channel count.
                    default:
                        // instrument doesn't support this option
                        efficiencyRadioButton.Visibility = Visibility.Collapsed;
                        break;
                }
            }
        }
    }
}
