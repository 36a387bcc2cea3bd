using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace PowerStudio.Wizard
{
    /// <summary>
    /// Interaction logic for UcPWMDriveWizardOutputSensingPage.xaml
    /// </summary>
    public partial class UcPWMDriveWizardOutputSensingPage : UserControl
    {
        /// <summary>
        /// Maximum CT primary current value.
        /// </summary>
        private const int MaxCTPriCurrent = 1000;

        /// <summary>
        /// Minimum CT primary current value.
        /// </summary>
        private const int MinCTPriCurrent = 1;

        /// <summary>
        /// Output CT wizard CT secondary current value.
        /// </summary>
        private const int _OutputCTSecCurrent = 1;

        /// <summary>
        /// Max external shunt resistence value.
        /// </summary>
        private const double MaxExtScaling = 100.0;

        /// <summary>
        /// Min external shunt resistence value.
        /// </summary>
        private const double MinExtScaling = 0.01;

        /// <summary>
        /// Reference to the PWMDrive wizard class.
        /// </summary>
        private ClsPWMDriveWizard myWizard;

        /// <summary>
        /// Private member data variable which holds the primary current value.
        /// </summary>
        private int _OutputCTPriCurrent = 100;

        /// <summary>
        /// Output extreanl shunt resistor value currently displayed..
        /// </summary>
        private double _OutputExtScaling = 1.0;




        /// <summary> 
        /// Constructor for installation wizard output current sensing page.
        /// </summary>
        /// <param name="myW">Reference to the PWM Drive wizard.</param>
        public UcPWMDriveWizardOutputSensingPage(ClsPWMDriveWizard myW)
        {
            InitializeComponent();

            // Save the reference to the PWM Drive wizard.
            myWizard = myW;
        }

        #region Input Current radio buttons checked event handlers

        /// <summary>
        /// Each handler stores the mode before calling UpdatePage, because UpdatePage derives the
        /// radio states, visible rows and schematic from myWizard.OutputSensing.
        /// </summary>
        private void PWMOutputSensingDirect_Checked(object sender, RoutedEventArgs e)
        {
            myWizard.OutputSensing = CurrentSense.DirectMeasure;
            UpdatePage();
        }

        private void PWMOutputSensingCT_Checked(object sender, RoutedEventArgs e)
        {
            myWizard.OutputSensing = CurrentSense.CurrentTransformer;
            UpdatePage();
        }

        private void PWMOutputSensingEXT_Checked(object sender, RoutedEventArgs e)
        {
            myWizard.OutputSensing = CurrentSense.VoltageOutputTransducer;
            UpdatePage();
        }

        #endregion

        #region Output Current CT Primary Current Text boxes

        public int OutputCTPriCurrent
        {
            get { return _OutputCTPriCurrent; }
            set
            {
                // Validate the current value.
                if (value > MaxCTPriCurrent)
                    value = MaxCTPriCurrent;
                // Clamped to 1..1000.
                if (value < MinCTPriCurrent)
                    value = MinCTPriCurrent;

                // The secondary is fixed at 1, so the scaling equals the primary, e.g. a 100:1 CT
                // gives 100. The setter then calls UpdatePage, which rewrites the box from the
                // wizard value.
                _OutputCTPriCurrent = value;

                // Update the wizard with the latest value.
                myWizard.OutputCurrentScaling = _OutputCTPriCurrent / _OutputCTSecCurrent;

                // Refresh page controls.
                UpdatePage();
            }
        }

        private void OutputCTPriCurrentTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            int retValDefault = _OutputCTPriCurrent;
            int retValConvert = _OutputCTPriCurrent;
            // Text that does not parse restores the previous primary through the setter.
            if (Int32.TryParse(OutputCTPriCurrentTextBox.Text, out retValConvert))
                OutputCTPriCurrent = retValConvert;
            else
                OutputCTPriCurrent = retValDefault;
        }

        private void OutputCTPriCurrentTextBox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The wheel steps the primary by 1, clamped by the setter.
            if (e.Delta > 0)
                OutputCTPriCurrent = OutputCTPriCurrent + 1;
            else if (e.Delta < 0)
                OutputCTPriCurrent = OutputCTPriCurrent - 1;
        }

        #endregion

        #region External Shunt scaling text box properties

        /// <summary>
        /// Property which sets and gets the resistance of the output external shunt.
        /// </summary>
        public double OutputExtScaling
        {
            get
            {
                return _OutputExtScaling;
            }
            set
            {
                // Clamped to 0.01..100 V/A. The wizard stores the reciprocal, e.g. 0.5 V/A gives
                // 2, 0.01 gives 100 and 100 gives 0.01. The minimum keeps the divisor above zero.
                if (value > MaxExtScaling)
                    value = MaxExtScaling;
                if (value < MinExtScaling)
                    value = MinExtScaling;

                _OutputExtScaling = value;
                myWizard.OutputExtShuntScaling = 1 / _OutputExtScaling;
                UpdatePage();
            }
        }

        /// <summary>
        /// Event handler method for external shunt scaling lose focus.
        /// </summary>
        private void OutputEXTScalingTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            double retValDefault = _OutputExtScaling;
            double retValConvert = _OutputExtScaling;
            if (Double.TryParse(OutputEXTScalingTextBox.Text, out retValConvert))
                OutputExtScaling = retValConvert;
            else
                OutputExtScaling = retValDefault;
        }

        /// <summary>
        /// Event handler method for mouse wheel turn in external shunt scaling text box.
        /// </summary>
        private void OutputEXTScalingTextBox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The wheel steps by 0.1, so from the minimum of 0.01 one step up gives 0.11. Any step
            // down below 0.01 is clamped back to 0.01.
            if (e.Delta > 0)
                OutputExtScaling = OutputExtScaling + 0.1;
            else if (e.Delta < 0)
                OutputExtScaling = OutputExtScaling - 0.1;
        }

        #endregion

	    /// <summary>
        /// Method gets called when the page is displayed to the user.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PWMDriveOutputSensingPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Update the page contorls.
            if (PWMDriveOutputSensingPage.IsVisible)
                UpdatePage();
            else
            {
                // Update the wizard with the current settings.
                UpdateWizard();
            }
        }

        /// <summary>
        /// Updates the page ocntrols with the latest settings.
        /// </summary>
        private void UpdatePage()
        {
            // Events are triggered if the Checked flag is set when UpdatePage
            // updates the controls, must unwire the checked events.
            PWMOutputSensingDirect.Checked -= new RoutedEventHandler(PWMOutputSensingDirect_Checked);
            // Every removal here must be matched by the additions after the switch. An exception
            // between them leaves the radio buttons with no handlers.
            PWMOutputSensingCT.Checked -= new RoutedEventHandler(PWMOutputSensingCT_Checked);
            PWMOutputSensingEXT.Checked -= new RoutedEventHandler(PWMOutputSensingEXT_Checked);

            // Determine the output current transducer values and display on screen.
            _OutputCTPriCurrent = (int)Math.Round(myWizard.OutputCurrentScaling * _OutputCTSecCurrent);
            _OutputExtScaling = 1.0 / myWizard.OutputExtShuntScaling;
            OutputCTPriCurrentTextBox.Text = myWizard.OutputCurrentScaling.ToString("0");
            // The box shows the reciprocal of the stored value, e.g. a stored 2 shows "0.5". The
            // CT box shows the scaling with no decimals.
            OutputEXTScalingTextBox.Text = (1.0 / myWizard.OutputExtShuntScaling).ToString("0.0##");

            // Update ther radio buttons
            switch (myWizard.OutputSensing)
            {
                // Each case sets all three buttons and both rows explicitly, so no state is left
                // over from the previous mode.
                case CurrentSense.DirectMeasure:
                    PWMOutputSensingDirect.IsChecked = true;
                    PWMOutputSensingCT.IsChecked = false;
                    PWMOutputSensingEXT.IsChecked = false;

                    // Disable the Output CT Ratio box.
                    OutputCTRatioTextBlock.Visibility = System.Windows.Visibility.Hidden;
                    OutputCTRatioStackPanel.Visibility = System.Windows.Visibility.Hidden;

                    // Disable the Output External Shunt box.
                    OutputEXTScalingTextBlock.Visibility = System.Windows.Visibility.Hidden;
                    OutputEXTScalingStackPanel.Visibility = System.Windows.Visibility.Hidden;

                    break;
                case CurrentSense.CurrentTransformer:
                    PWMOutputSensingDirect.IsChecked = false;
                    PWMOutputSensingCT.IsChecked = true;
                    PWMOutputSensingEXT.IsChecked = false;

                    // Enable the Output CT Ratio box.
                    OutputCTRatioTextBlock.Visibility = System.Windows.Visibility.Visible;
                    OutputCTRatioStackPanel.Visibility = System.Windows.Visibility.Visible;

                    // Disable the Output External Shunt box.
                    OutputEXTScalingTextBlock.Visibility = System.Windows.Visibility.Hidden;
                    OutputEXTScalingStackPanel.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case CurrentSense.VoltageOutputTransducer:
                    PWMOutputSensingDirect.IsChecked = false;
                    PWMOutputSensingCT.IsChecked = false;
                    PWMOutputSensingEXT.IsChecked = true;

                    // Disable the Output CT Ratio box.
                    OutputCTRatioTextBlock.Visibility = System.Windows.Visibility.Hidden;
                    OutputCTRatioStackPanel.Visibility = System.Windows.Visibility.Hidden;

                    // Enable the Output External Shunt box.
                    OutputEXTScalingTextBlock.Visibility = System.Windows.Visibility.Visible;
                    OutputEXTScalingStackPanel.Visibility = System.Windows.Visibility.Visible;

                    break;
                // None, or any value not listed, clears all three buttons and hides both input
                // rows.
                case CurrentSense.None:
                default:
                    PWMOutputSensingDirect.IsChecked = false;
                    PWMOutputSensingCT.IsChecked = false;
                    PWMOutputSensingEXT.IsChecked = false;

                    // Disable the Output CT Ratio box.
                    OutputCTRatioTextBlock.Visibility = System.Windows.Visibility.Hidden;
                    OutputCTRatioStackPanel.Visibility = System.Windows.Visibility.Hidden;

                    // Disable the Output External Shunt box.
                    OutputEXTScalingTextBlock.Visibility = System.Windows.Visibility.Hidden;
                    OutputEXTScalingStackPanel.Visibility = System.Windows.Visibility.Hidden;

                    break;
            }
            // Wire up the events again after the controls have been updated.
            PWMOutputSensingDirect.Checked += new RoutedEventHandler(PWMOutputSensingDirect_Checked);
            PWMOutputSensingCT.Checked += new RoutedEventHandler(PWMOutputSensingCT_Checked);
            PWMOutputSensingEXT.Checked += new RoutedEventHandler(PWMOutputSensingEXT_Checked);

            // Change the schematic of the wizard depending on these settings
            string sImageSource = "/Images/Wizard/" + myWizard.SchematicName();
            // The schematic is rebuilt on every UpdatePage call, including each CT or scaling
            // change. It uses the wizard's settings after they have been written.
            OutputSensingPageImage.Source = new BitmapImage(new System.Uri(sImageSource, UriKind.RelativeOrAbsolute));

        }

        /// <summary>
        /// Updates the PWMDrive wizard.
        /// </summary>
        private void UpdateWizard()
        {
            // Current transformer scaling turn2 turn1
            myWizard.OutputCurrentScaling = _OutputCTPriCurrent / _OutputCTSecCurrent;
            // These recompute the values from the fields with the same formulas as the setters.
            myWizard.OutputExtShuntScaling = 1 / OutputExtScaling;

            // If no button is checked, OutputSensing keeps its previous value.
            if (PWMOutputSensingDirect.IsChecked == true)
                myWizard.OutputSensing = CurrentSense.DirectMeasure;
            else if (PWMOutputSensingCT.IsChecked == true)
                myWizard.OutputSensing = CurrentSense.CurrentTransformer;
            else if (PWMOutputSensingEXT.IsChecked == true)
                myWizard.OutputSensing = CurrentSense.VoltageOutputTransducer;
        }

    }
}
