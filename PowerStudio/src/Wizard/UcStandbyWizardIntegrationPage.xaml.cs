using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PowerStudio.Wizard
{
    /// <summary>
    /// Interaction logic for UcStandbyWizardIntegrationPage.xaml
    /// </summary>
    public partial class UcStandbyWizardIntegrationPage : UserControl
    {
        /// <summary>
        /// Min operation cycle time
        /// </summary>
        private const int MinOperCycleTime = 1;
        /// <summary>
        /// Max operataion cycle time
        /// </summary>
        private const int MaxOperCycleTime = 400;
        /// <summary>
        /// Min peak current
        /// </summary>
        private const double MinPeakCurrent = 0.1;
        /// <summary>
        /// Max peak current
        /// </summary>
        private const double MaxPeakCurrent = 30;


        /// <summary>
        /// Reference to the standby wizard
        /// </summary>
        private ClsStandbyWizard myWizard;
        /// <summary>
        /// Operation cycle time, in ms
        /// </summary>
        private int _OperCycleTime = 3;
        /// <summary>
        /// Peak current in A
        /// </summary>
        private double _PeakCurrent = 2.0;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="myW">Reference to the standby wizard.</param>
        public UcStandbyWizardIntegrationPage(ClsStandbyWizard myW)
        {
            InitializeComponent();
            myWizard = myW;
        }

        #region Method calculates the integration period
        /// <summary>
        /// Calculate the integration period, based on the operation cycle time.
        /// </summary>
        /// <param name="cycleTime"></param>
        /// <returns></returns>
        private int CalculateIntegrationPeriod(int cycleTime)
        {

            // The period is three operation cycles, with a floor of 10. For example, 3 gives 10
            // and the maximum of 400 gives 1200.
            int intPeriod = _OperCycleTime * 3;
            if (intPeriod < 10)
                intPeriod = 10;

            return intPeriod;
        }

        #endregion

        #region Operation Cycle Time
        public int OperCycleTime
        {
            get { return _OperCycleTime; }
            set
            {
                // Out-of-range input is clamped to 1..400, and the text box is rewritten so it
                // shows the clamped value. Every set also pushes a new integration period to the
                // wizard straight away.
                if (value > MaxOperCycleTime)
                    value = MaxOperCycleTime;
                if (value < MinOperCycleTime)
                    value = MinOperCycleTime;
                _OperCycleTime = value;
                OperCycleTimeTextBox.Text = _OperCycleTime.ToString();
                myWizard.StandbyIntegTime = CalculateIntegrationPeriod(_OperCycleTime);
            }
        }

        private void OperCycleTimeTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            int retValDefault = _OperCycleTime;
            int retValConvert = _OperCycleTime;
            // Text that does not parse goes back through the setter with the previous value, which
            // restores the box text.
            if (Int32.TryParse(OperCycleTimeTextBox.Text, out retValConvert))
                OperCycleTime = retValConvert;
            else
                OperCycleTime = retValDefault;
        }

        private void OperCycleTimeTextBox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Each wheel event moves one step, whatever the size of Delta. The setter stops the
            // value at either end of the range.
            if (e.Delta > 0)
                OperCycleTime = OperCycleTime + 1;
            else if (e.Delta < 0)
                OperCycleTime = OperCycleTime - 1;
        }
        #endregion


        #region Drive Mode Bias Peak Current
        public double PeakCurrent
        {
            get { return _PeakCurrent; }
            set
            {
                // Clamped to 0.1..30 A. The box shows one decimal place while the full value is
                // stored and sent to the wizard, e.g. 2.34 shows "2.3".
                if (value > MaxPeakCurrent)
                    value = MaxPeakCurrent;
                if (value < MinPeakCurrent)
                    value = MinPeakCurrent;
                _PeakCurrent = value;
                PeakCurrentTextBox.Text = _PeakCurrent.ToString("0.0");
                myWizard.PeakCurrent = _PeakCurrent;
            }
        }
        private void PeakCurrentTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            double retValDefault = _PeakCurrent;
            double retValConvert = _PeakCurrent;
            if (Double.TryParse(PeakCurrentTextBox.Text, out retValConvert))
                PeakCurrent = retValConvert;
            else
                PeakCurrent = retValDefault;
        }

        private void PeakCurrentTextBox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The wheel steps by MinPeakCurrent, which is 0.1 A.
            if (e.Delta > 0)
                PeakCurrent = PeakCurrent + MinPeakCurrent;
            else if (e.Delta < 0)
                PeakCurrent = PeakCurrent - MinPeakCurrent;
        }

        #endregion



        /// <summary>
        /// Method gets called when the page visibility changes.
        /// When the page is displayed, it is updated based on the
        /// latest information. When the page is hidden, the settings
        /// are then updated for the wizard processing.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StandbyIntegrationPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Becoming visible reloads the controls from the wizard. Being hidden, as when the
            // user leaves the page, pushes this page's values back.
            if (StandbyIntegrationPage.IsVisible)
                UpdatePage();
            else
                UpdateWizard();
        }

        /// <summary>
        /// This method updates the GUI controls wehen the page 
        /// is displayed to the user.
        /// </summary>
        private void UpdatePage()
        {
            // Update the values on screen
            _PeakCurrent = myWizard.PeakCurrent;
            PeakCurrentTextBox.Text = _PeakCurrent.ToString("0.0");
            OperCycleTimeTextBox.Text = _OperCycleTime.ToString();

            // Hidden rather than Collapsed keeps the row's space in the layout, so the page does
            // not shift between wizard types.
            if (myWizard.WizardID == WizID.StandbyCompliance)
            {
                OperCycleTimeTextBlock.Visibility = System.Windows.Visibility.Hidden;
                OperCycleTimePanel.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                OperCycleTimeTextBlock.Visibility = System.Windows.Visibility.Visible;
                OperCycleTimePanel.Visibility = System.Windows.Visibility.Visible;
            }


        }


        /// <summary>
        /// This method updates the wizard with the values from the
        /// GUI.
        /// </summary>
        private void UpdateWizard()
        {
            // Both values are written on every hide, even when unchanged.
            myWizard.PeakCurrent = _PeakCurrent;
            myWizard.StandbyIntegTime = CalculateIntegrationPeriod(_OperCycleTime);
        }
    }
}
