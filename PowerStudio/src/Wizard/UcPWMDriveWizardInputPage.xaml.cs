/*
 * Edits the input side of a PWM drive wizard, namely the peak input current and whether the input
 * is single- or three-phase. The values live in a shared ClsPWMDriveWizard. The page copies them
 * into its controls when it becomes visible and writes them back when it is hidden. Every
 * assignment to the current is clamped to 0.1–200 and echoed to both the text box and the wizard.
 * The phase choice is shown only when the instrument has four or more fitted channels and the
 * wizard's output is three-phase; with fewer channels the input is forced to single-phase.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace PowerStudio.Wizard
{
    /// <summary>
    /// Interaction logic for UcPWMDriveWizardInputPage.xaml
    /// </summary>
    public partial class UcPWMDriveWizardInputPage : UserControl
    {
        #region Fields
        private ClsPWMDriveWizard myWizard;
        const double MinPeakCurrent = 0.1;
        const double MaxPeakCurrent = 200;
        /// <summary>
        /// Initial value only; UpdatePage replaces it with the wizard's value when the page is
        /// shown.
        /// </summary>
        double _PeakInputCurrent = 10;
        #endregion Fields
        #region Constructors
        public UcPWMDriveWizardInputPage(ClsPWMDriveWizard myW)
        {
            InitializeComponent();
            myWizard = myW;
        }
        #endregion Constructors
        #region Properties
        /// <summary>
        /// Field, text box and wizard are kept in step through this setter. For example, 250 is
        /// stored as 200 and 0.05 as 0.1.
        /// </summary>
        public double PeakInputCurrent { 
            get 
            { 
                return _PeakInputCurrent; 
            }
            set
            {
                if (value > MaxPeakCurrent)
                    value = MaxPeakCurrent;
                if (value < MinPeakCurrent)
                    value = MinPeakCurrent;
                _PeakInputCurrent = value;
                // Rewriting the text also normalises what was typed. For example, "12.34" is
                // displayed as "12.3" while 12.34 is stored.
                PeakCurrentTextBox.Text = _PeakInputCurrent.ToString("0.0");
                myWizard.PeakInputCurrent = _PeakInputCurrent; 
            } 
        }
        #endregion Properties
        #region Events
        /// <summary>
        /// Unparseable text restores the previous value, and that assignment also rewrites the box,
        /// discarding the bad entry.
        /// </summary>
        private void PeakCurrentTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            double oldvalue = _PeakInputCurrent;
            double newvalue = _PeakInputCurrent;
            if (Double.TryParse(PeakCurrentTextBox.Text, out newvalue))
            {
                PeakInputCurrent = newvalue;
            }
            else // invalid value entered
            {
                PeakInputCurrent = oldvalue;
            }

        }
        /// <summary>
        /// Uncommitted typed text is parsed first so the wheel step applies to it. Each notch moves
        /// the value by 0.1, and the clamp holds the ends, so 200.0 plus a step stays 200.0.
        /// </summary>
        private void PeakCurrentTextBox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            double oldvalue = _PeakInputCurrent;
            double newvalue = _PeakInputCurrent;
            if (Double.TryParse(PeakCurrentTextBox.Text, out newvalue))
            {
                PeakInputCurrent = newvalue;
            }
            else
            {
                PeakInputCurrent = oldvalue;
            }

            if (e.Delta > 0)
            {
                PeakInputCurrent += MinPeakCurrent;
            }
            else if (e.Delta < 0)
            {
                PeakInputCurrent -= MinPeakCurrent;
            }
        }
        private void PWMInputIs1Ph_Checked(object sender, RoutedEventArgs e)
        {
            myWizard.InputIs3Phase = false;
            UpdatePage();
        }

        private void PWMInputIs3Ph_Checked(object sender, RoutedEventArgs e)
        {
            myWizard.InputIs3Phase = true;
            UpdatePage();
        }
        /// <summary>
        /// Loading on show and saving on hide is how this page shares state with the other wizard
        /// pages.
        /// </summary>
        private void PWMDriveInputPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (PWMDriveInputPage.IsVisible)
            {
                UpdatePage();
            }
            else
            {
                UpdateWizard();
            }
        }
        #endregion Events
        #region ReadWrite
        private System.Windows.Visibility SingleOrThreePhaseVisible
        {
            set
            {
                PWMInputPhasesTextBlock.Visibility = value;
                PWMInputIs1Ph.Visibility = value;
                PWMInputIs3Ph.Visibility = value;
            }
        }
        #endregion
        #region Functions
        private void UpdatePage()
        {
            _PeakInputCurrent = myWizard.PeakInputCurrent;
            PeakCurrentTextBox.Text = myWizard.PeakInputCurrent.ToString("0.0");
            // With four or more channels the input phase is left as set and the choice is hidden
            // when the output is single-phase. Fewer channels force single-phase below.
            if (myWizard.Instrument.PMIdentity.FittedChannels.Count >= 4)
            {
                if (!myWizard.OutputIs3Phase)
                {
                    SingleOrThreePhaseVisible = System.Windows.Visibility.Collapsed; ;
                }
                else
                {
                    SingleOrThreePhaseVisible = System.Windows.Visibility.Visible;
                }
            }
            else if (myWizard.Instrument.PMIdentity.FittedChannels.Count == 3)
            {
                myWizard.InputIs3Phase = false;
                SingleOrThreePhaseVisible = System.Windows.Visibility.Collapsed;
            }
            else
            {
                myWizard.InputIs3Phase = false;
                // With fewer than three channels the output is forced to single-phase as well as
                // the input.
                myWizard.OutputIs3Phase = false;
                SingleOrThreePhaseVisible = System.Windows.Visibility.Collapsed;
            }

            // The Checked handlers are detached while the radio buttons are synced, so that
            // setting IsChecked does not call back into UpdatePage or overwrite the wizard.
            PWMInputIs1Ph.Checked -= new RoutedEventHandler(this.PWMInputIs1Ph_Checked);
            PWMInputIs1Ph.IsChecked = !myWizard.InputIs3Phase;
            PWMInputIs1Ph.Checked += new RoutedEventHandler(this.PWMInputIs1Ph_Checked);
            PWMInputIs3Ph.Checked -= new RoutedEventHandler(this.PWMInputIs3Ph_Checked);
            PWMInputIs3Ph.IsChecked = myWizard.InputIs3Phase;
            PWMInputIs3Ph.Checked += new RoutedEventHandler(this.PWMInputIs3Ph_Checked);
            // The schematic depends on the phase settings chosen above, so it is reloaded after
            // them.
            string imagePath = "/Images/Wizard/" + myWizard.SchematicName();
            PWMInputPageImage.Source = new BitmapImage(new Uri(imagePath, UriKind.RelativeOrAbsolute));
        }

        private void UpdateWizard()
        {
            myWizard.PeakInputCurrent = _PeakInputCurrent;
            // If neither radio button is checked, InputIs3Phase keeps its current value.
            if (PWMInputIs1Ph.IsChecked == true)
            {
                myWizard.InputIs3Phase = false;
            }
            else if (PWMInputIs3Ph.IsChecked == true)
            {
                myWizard.InputIs3Phase = true;
            }
        }
        #endregion Functions

    }
}
