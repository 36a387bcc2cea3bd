/*
 * Mode setup panel for three entered values: ballast line frequency, standby integration period
 * and integration target power factor. Each value's setter clamps it to a range and writes the
 * clamped value back to its text box. FillCombo takes the instrument link, fills the frequency
 * source and range combo boxes, and picks the limits for that instrument type. Until it is called,
 * the field defaults apply. Text boxes commit on lost focus, and the mouse wheel steps each value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PowerLink;

namespace PowerStudio.Setup.PresentationFrame.PresPanels
{
    /// <summary>
    /// Interaction logic for ModePanel.xaml
    /// </summary>
    public partial class UcModePanel : UserControl
    {
        /// <summary>
        /// The power factor limits are fixed for all instruments, unlike the frequency and period
        /// limits that FillCombo sets per instrument type.
        /// </summary>
        const double MaxIntegTargetPF = 1.0;
        const double MinIntegTargetPF = -1.0;

        private ClsInstLink PMxxxx;

        public UcModePanel()
        {
            InitializeComponent();
            // Init and FillCombo both clear the combo boxes first, so filling again does not
            // duplicate items.
            Init();
            BallastFreqGrid.Visibility = Visibility.Collapsed;
            StandbyIntegGrid.Visibility = Visibility.Collapsed;
            IntegTargetPFGrid.Visibility = Visibility.Collapsed;
            FreqRangeGrid.Visibility = Visibility.Collapsed;
        }

        public void Init()
        {
            freqComboBox.Items.Clear();
            frqRangeComboBox.Items.Clear();
        }

        public void FillCombo(ClsInstLink inst)
        {
            PMxxxx = inst;

            freqComboBox.Items.Clear();
            // ListParamNames receives the instrument's frequency source table by reference and
            // returns its names, which are added in order with the first one selected.
            var ListOfFreqSources = PMxxxx.ListParamNames(ref PMxxxx.FreqSources);
            foreach (var item in ListOfFreqSources)
                freqComboBox.Items.Add(item);
            freqComboBox.SelectedIndex = 0;

            frqRangeComboBox.Items.Clear();
            var ListOfFreqRanges = PMxxxx.ListParamNames(ref PMxxxx.FreqRanges);
            foreach (var item in ListOfFreqRanges)
                frqRangeComboBox.Items.Add(item);
            frqRangeComboBox.SelectedIndex = 0;

            // Only PM3000 changes the standby period limits, and ND or unknown types change
            // nothing. Any type not setting a limit keeps its current value, which is the field
            // default or the value from an earlier call.
            switch (PMxxxx.Identity.PMType)
            {
                case InstrumentType.PM3000:
                    MinBallastModeFreq = 45;
                    MaxBallastModeFreq = 1000;
                    MinStandbyIntegPeriod = 1;
                    MaxStandbyIntegPeriod = 1200;
                    break;
                case InstrumentType.PM4000_PM6000:
                    MinBallastModeFreq = 5;
                    MaxBallastModeFreq = 10000;
                    break;
                case InstrumentType.PM2100:
                case InstrumentType.PWRNODE:
                    MinBallastModeFreq = 45;
                    MaxBallastModeFreq = 1000;
                    break;
                case InstrumentType.ND:
                default:
                    break;
            }

            // The prompt shows the limits chosen above, for example "5 to 10000" for a
            // PM4000_PM6000.
            BallastFreqPromptLabel.Content =
                string.Format("Please enter the line frequency in the range  {0}  to  {1}  [Hz]: ",
                MinBallastModeFreq, MaxBallastModeFreq);
        }

        //use this to check if the ballast frequency is between a PM2100 bottom and top margin
        private int MinBallastModeFreq = 45;
        private int MaxBallastModeFreq = 1000;

        /// <summary>
        /// The default of 55 Hz lies inside the default 45 to 1000 range.
        /// </summary>
        private int _BallastModeFreq = 55;

        public int BallastModeFreq
        {
            get { return _BallastModeFreq; }
            set
            {
                // Example: entering 20000 on a PM4000_PM6000 stores 10000 and rewrites the text
                // box with 10000.
                if (value > MaxBallastModeFreq)
                    value = MaxBallastModeFreq;
                if (value < MinBallastModeFreq)
                    value = MinBallastModeFreq;
                _BallastModeFreq = value;
                BallastModeFreqTextBox.Text = _BallastModeFreq.ToString();
            }
        }

        private void BallastModeFreqTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // TryParse sets NewValue to 0 on failure, so the else branch assigns the stored value
            // again. That rewrites the text box and drops the text that did not parse.
            int CurrentValue = _BallastModeFreq;
            int NewValue = _BallastModeFreq;
            if (int.TryParse(BallastModeFreqTextBox.Text, out NewValue))
                BallastModeFreq = NewValue;
            else BallastModeFreq = CurrentValue;
        }

        private void BallastModeFreqTextBox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Only the sign of Delta counts, so each wheel event moves the value by one, and the
            // clamp stops it at the limits.
            if (e.Delta > 0) BallastModeFreq++;
            else if (e.Delta < 0) BallastModeFreq--;
        }

        private int MinStandbyIntegPeriod = 1;

        private int MaxStandbyIntegPeriod = 1200;

        private int _StandbyIntegPeriod = 10;

        public int StandbyIntegPeriod
        {
            get { return _StandbyIntegPeriod; }
            set
            {
                // Same clamping as the ballast frequency. With the defaults, the period stays
                // between 1 and 1200.
                if (value > MaxStandbyIntegPeriod)
                    value = MaxStandbyIntegPeriod;
                if (value < MinStandbyIntegPeriod)
                    value = MinStandbyIntegPeriod;
                _StandbyIntegPeriod = value;
                StandbyIntegPeriodTextBox.Text = _StandbyIntegPeriod.ToString();
            }
        }

        private void StandbyIntegPeriodTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same revert-on-bad-text pattern as the ballast frequency box.
            int CurrentValue = _StandbyIntegPeriod;
            int NewValue = _StandbyIntegPeriod;
            if (int.TryParse(StandbyIntegPeriodTextBox.Text, out NewValue))
                StandbyIntegPeriod = NewValue;
            else StandbyIntegPeriod = CurrentValue;
        }

        private void StandbyIntegPeriodTextBox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta > 0) StandbyIntegPeriod++;
            else if (e.Delta < 0) StandbyIntegPeriod--;
        }

        private double _IntegTargetPF = 1.0;

        public double IntegTargetPF
        {
            get { return _IntegTargetPF; }
            set
            {
                if (value > MaxIntegTargetPF)
                    value = MaxIntegTargetPF;
                if (value < MinIntegTargetPF)
                    value = MinIntegTargetPF;
                _IntegTargetPF = value;
                IntegTargetPFTextBox.Text = _IntegTargetPF.ToString();
            }
        }

        private void IntegTargetPFTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            double CurrentValue = _IntegTargetPF;
            double NewValue = _IntegTargetPF;
            // double.TryParse follows the current culture, so the decimal separator expected
            // depends on the user's regional settings.
            if (double.TryParse(IntegTargetPFTextBox.Text, out NewValue))
                IntegTargetPF = NewValue;
            else IntegTargetPF = CurrentValue;
        }

        private void IntegTargetPFTextBox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Steps are 0.1. From 1.0, an upward step is clamped back to 1.0.
            if (e.Delta > 0) IntegTargetPF += 0.1;
            else if (e.Delta < 0) IntegTargetPF -= 0.1;
        }
    }
}
