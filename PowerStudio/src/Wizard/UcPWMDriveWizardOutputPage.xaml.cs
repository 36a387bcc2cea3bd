/*
 * Edits the output side of a PWM drive wizard, namely the peak output current and whether the
 * output is single- or three-phase. It follows the same load-on-show, save-on-hide pattern against
 * a shared ClsPWMDriveWizard, with the current clamped to 0.1–200. The rules for offering the
 * phase choice depend on the instrument's fitted channel count and, with two channels, on which
 * wizard is running. Several of these rules also reset input-side settings in the wizard. Because
 * of that, what the input page shows next depends on what this page did.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace PowerStudio.Wizard
{
    /// <summary>
    /// Interaction logic for UcPWMDriveWizardOutputPage.xaml
    /// </summary>
    public partial class UcPWMDriveWizardOutputPage : UserControl
    {
        #region Fields
        private ClsPWMDriveWizard myWizard;
        const double MinPeakCurrent = 0.1;
        const double MaxPeakCurrent = 200;
        /// <summary>
        /// Initial value only; UpdatePage loads the wizard's value when the page is shown.
        /// </summary>
        double _PeakOutputCurrent = 10;
        #endregion Fields
        #region Constructors
        public UcPWMDriveWizardOutputPage(ClsPWMDriveWizard myW)
        {
            InitializeComponent();
            myWizard = myW;
        }
        #endregion Constructors
        #region Properties
        /// <summary>
        /// The setter clamps, for example 0 becomes 0.1. It then shows one decimal and stores the
        /// clamped value in the wizard.
        /// </summary>
        public double PeakOutputCurrent { 
            get { return _PeakOutputCurrent; }
            set
            {
                if (value > MaxPeakCurrent)
                    value = MaxPeakCurrent;
                if (value < MinPeakCurrent)
                    value = MinPeakCurrent;
                _PeakOutputCurrent = value;
                PeakCurrentTextBox.Text = _PeakOutputCurrent.ToString("0.0");
                myWizard.PeakOutputCurrent = _PeakOutputCurrent; 
            } 
        }
        #endregion Properties
        #region Events
        private void PeakCurrentTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Unparseable text falls back to the previous value, which also restores the box's
            // text.
            double oldvalue = _PeakOutputCurrent;
            double newvalue = _PeakOutputCurrent;
            if (Double.TryParse(PeakCurrentTextBox.Text, out newvalue))
            {
                PeakOutputCurrent = newvalue;
            }
            else // invalid value entered
            {
                PeakOutputCurrent = oldvalue;
            }

        }
        /// <summary>
        /// Typed text is committed before the wheel step of 0.1 is applied. For example, "5" then
        /// one notch up gives 5.1.
        /// </summary>
        private void PeakCurrentTextBox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            double oldvalue = _PeakOutputCurrent;
            double newvalue = _PeakOutputCurrent;
            if (Double.TryParse(PeakCurrentTextBox.Text, out newvalue))
            {
                PeakOutputCurrent = newvalue;
            }
            else
            {
                PeakOutputCurrent = oldvalue;
            }

            if (e.Delta > 0)
            {
                PeakOutputCurrent += MinPeakCurrent;
            }
            else if (e.Delta < 0)
            {
                PeakOutputCurrent -= MinPeakCurrent;
            }
        }
        private void PWMOutputIs1Ph_Checked(object sender, RoutedEventArgs e)
        {
            myWizard.OutputIs3Phase = false;
            UpdatePage();
        }

        private void PWMOutputIs3Ph_Checked(object sender, RoutedEventArgs e)
        {
            myWizard.OutputIs3Phase = true;
            UpdatePage();
        }
        /// <summary>
        /// Showing the page pulls from the wizard and hiding it pushes back, which keeps the pages
        /// in sync.
        /// </summary>
        private void PWMDriveOutputPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (PWMDriveOutputPage.IsVisible)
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
                PWMOutputPhasesTextBlock.Visibility = value;
                PWMOutputIs1Ph.Visibility = value;
                PWMOutputIs3Ph.Visibility = value;
            }
        }
        #endregion
        #region Functions
        private void UpdatePage()
        {
            _PeakOutputCurrent = myWizard.PeakOutputCurrent;
            PeakCurrentTextBox.Text = _PeakOutputCurrent.ToString("0.0");
            // Four or more channels: a three-phase input forces a three-phase output and hides the
            // choice. A single-phase input leaves the choice open.
            if (myWizard.Instrument.PMIdentity.FittedChannels.Count >= 4)
            {
                if (myWizard.InputIs3Phase)
                {
                    myWizard.OutputIs3Phase = true;
                    SingleOrThreePhaseVisible = System.Windows.Visibility.Collapsed; ;
                }
                else
                {
                    SingleOrThreePhaseVisible = System.Windows.Visibility.Visible;
                }
            }
            else if (myWizard.Instrument.PMIdentity.FittedChannels.Count == 3)
            {
                // Three channels cannot carry a three-phase input alongside the output, so the
                // input is forced single-phase while the output choice stays visible.
                myWizard.InputIs3Phase = false;
                SingleOrThreePhaseVisible = System.Windows.Visibility.Visible;
            }
            else if (myWizard.Instrument.PMIdentity.FittedChannels.Count == 2)
            {
                // With two channels the efficiency wizard needs both sides, so both are forced
                // single-phase. Other wizards free the input instead, turning off input sensing so
                // the output may still be three-phase.
                if (myWizard.WizardID == WizID.PWMDriveEfficiency)
                {
                    myWizard.InputIs3Phase = false;
                    myWizard.OutputIs3Phase = false;
                    SingleOrThreePhaseVisible = System.Windows.Visibility.Collapsed; ;
                }
                else
                {
                    myWizard.InputIs3Phase = false;
                    myWizard.InputSensing = CurrentSense.None;
                    SingleOrThreePhaseVisible = System.Windows.Visibility.Visible;
                }
            }
            else
            {
                // One channel or none: both sides are single-phase and the choice is hidden.
                myWizard.InputIs3Phase = false;
                myWizard.OutputIs3Phase = false;
                SingleOrThreePhaseVisible = System.Windows.Visibility.Collapsed; ;
            }

            // The handlers are detached so that programmatic IsChecked changes do not re-enter
            // UpdatePage.
            PWMOutputIs1Ph.Checked -= new RoutedEventHandler(this.PWMOutputIs1Ph_Checked);
            PWMOutputIs1Ph.IsChecked = !myWizard.OutputIs3Phase;
            PWMOutputIs1Ph.Checked += new RoutedEventHandler(this.PWMOutputIs1Ph_Checked);
            PWMOutputIs3Ph.Checked -= new RoutedEventHandler(this.PWMOutputIs3Ph_Checked);
            PWMOutputIs3Ph.IsChecked = myWizard.OutputIs3Phase;
            PWMOutputIs3Ph.Checked += new RoutedEventHandler(this.PWMOutputIs3Ph_Checked);
            // The schematic is reloaded after the phase settings above may have changed.
            string imagePath = "/Images/Wizard/" + myWizard.SchematicName();
            PWMOutputPageImage.Source = new BitmapImage(new Uri(imagePath, UriKind.RelativeOrAbsolute));
        }

        private void UpdateWizard()
        {
            myWizard.PeakOutputCurrent = _PeakOutputCurrent;
            // If neither button is checked, OutputIs3Phase is left as it was.
            if (PWMOutputIs1Ph.IsChecked == true)
            {
                myWizard.OutputIs3Phase = false;
            }
            else if (PWMOutputIs3Ph.IsChecked == true)
            {
                myWizard.OutputIs3Phase = true;
            }
        }
        #endregion Functions

    }
}
