/*
 * Lets the user pick how the PWM drive's input current is sensed (direct, current transformer or
 * voltage-output transducer) with three radio buttons, and enter the CT primary current or an
 * external scaling factor. The CT secondary is fixed at 1, so the wizard stores the CT
 * primary/secondary ratio, and the external factor is stored as its reciprocal. Each setter clamps
 * its value, writes the wizard and calls UpdatePage, which rebuilds the fields and controls from
 * the wizard. Showing the page reloads it, and hiding it writes the fields and the checked button
 * back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace PowerStudio.Wizard
{
    /// <summary>
    /// Interaction logic for UcPWMDriveWizardInputSensingPage.xaml
    /// </summary>
    public partial class UcPWMDriveWizardInputSensingPage : UserControl
    {
        const int MaxCTPriCurrent = 1000;
        const int MinCTPriCurrent = 1;
        /// <summary>
        /// The secondary is fixed at 1, so the stored ratio equals the primary current, e.g. 200
        /// gives 200.0.
        /// </summary>
        const int _InputCTSecCurrent = 1;
        const double MaxExtScaling = 100.0;
        /// <summary>
        /// A lower bound above zero keeps the reciprocal sent to the wizard finite.
        /// </summary>
        const double MinExtScaling = 0.01;

        ClsPWMDriveWizard myWizard;
        int _InputCTPriCurrent = 100;
        double _InputExtScaling = 1.0;


        public UcPWMDriveWizardInputSensingPage(ClsPWMDriveWizard myW)
        {
            InitializeComponent();
            myWizard = myW;
        }

        /// <summary>
        /// Each radio handler stores its sensing mode in the wizard and refreshes the page, which
        /// shows only that mode's input panel.
        /// </summary>
        private void PWMInputSensingDirect_Checked(object sender, RoutedEventArgs e)
        {
            myWizard.InputSensing = CurrentSense.DirectMeasure;
            UpdatePage();
        }

        private void PWMInputSensingCT_Checked(object sender, RoutedEventArgs e)
        {
            myWizard.InputSensing = CurrentSense.CurrentTransformer;
            UpdatePage();
        }

        private void PWMInputSensingEXT_Checked(object sender, RoutedEventArgs e)
        {
            myWizard.InputSensing = CurrentSense.VoltageOutputTransducer;
            UpdatePage();
        }

        public int InputCTPriCurrent
        {
            set
            {
                // Clamps rather than rejects, so 0 becomes 1 and 5000 becomes 1000.
                if (value > MaxCTPriCurrent) value = MaxCTPriCurrent;
                if (value < MinCTPriCurrent) value = MinCTPriCurrent;

                _InputCTPriCurrent = value;
                myWizard.InputCurrentScaling = (double)_InputCTPriCurrent / (double)_InputCTSecCurrent;
                UpdatePage();
            }
            get
            {
                return _InputCTPriCurrent;
            }
        }

        private void InputCTPriCurrentTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            int SavedVal = _InputCTPriCurrent;
            int Incoming = _InputCTPriCurrent;

            // Int32 parsing rejects decimals such as "12.5", and the previous value is then set
            // again and shown.
            if (Int32.TryParse(InputCTPriCurrentTextBox.Text, out Incoming))
            {
                InputCTPriCurrent = Incoming;
            }
            else
            {
                InputCTPriCurrent = SavedVal;
            }
        }

        private void InputCTPriCurrentTextBox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Steps by 1 from the stored value, not from the text. Unlike the LED page, unfocused
            // typed text is overwritten by the refresh.
            if (e.Delta > 0)
            {
                InputCTPriCurrent++;
            }
            else if (e.Delta < 0)
            {
                InputCTPriCurrent--;
            }
        }


        public double InputExtScaling
        {
            set
            {
                if (value > MaxExtScaling) value = MaxExtScaling;
                if (value < MinExtScaling) value = MinExtScaling;

                _InputExtScaling = value;
                // The wizard gets the reciprocal: a factor of 4 is stored as 0.25. The getter here
                // returns the field just assigned.
                myWizard.InputExtShuntScaling = 1.0 / InputExtScaling;
                UpdatePage();
            }
            get
            {
                return _InputExtScaling;
            }
        }

        private void InputEXTScalingTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            double SavedVal = _InputExtScaling;
            double Incoming = _InputExtScaling;

            if (Double.TryParse(InputEXTScalingTextBox.Text, out Incoming))
            {
                InputExtScaling = Incoming;
            }
            else
            {
                InputExtScaling = SavedVal;
            }
        }

        private void InputEXTScalingTextBox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
            {
                // The step goes through the clamping setter, so 0.05 stepped down gives 0.01.
                InputExtScaling += 0.1;
            }
            else if (e.Delta < 0)
            {
                InputExtScaling -= 0.1;
            }
        }

        private void PWMDriveInputSensingPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (PWMDriveInputSensingPage.IsVisible)
            {
                UpdatePage();
            }
            else
            {
                UpdateWizard();
            }
        }

        private void UpdatePage()
        {
            // The Checked handlers are detached while IsChecked is set below. Otherwise each
            // assignment would fire a handler that calls UpdatePage again inside this one.
            PWMInputSensingDirect.Checked -= this.PWMInputSensingDirect_Checked;
            PWMInputSensingCT.Checked -= this.PWMInputSensingCT_Checked;
            PWMInputSensingEXT.Checked -= this.PWMInputSensingEXT_Checked;

            // The ratio is rounded back to an integer, so a stored 199.9999 becomes 200.
            _InputCTPriCurrent = (int)Math.Round(myWizard.InputCurrentScaling * _InputCTSecCurrent);
            _InputExtScaling = 1 / myWizard.InputExtShuntScaling;

            InputCTPriCurrentTextBox.Text = myWizard.InputCurrentScaling.ToString("0");

            // "0.0##" shows one to three decimals: a stored 0.25 shows as "4.0" and 0.3 shows as
            // "3.333".
            InputEXTScalingTextBox.Text = (1 / myWizard.InputExtShuntScaling).ToString("0.0##");


            // Exactly one panel is visible for the two CT and transducer modes. Direct measurement
            // and any other value hide both panels.
            switch (myWizard.InputSensing)
            {
                case CurrentSense.DirectMeasure:
                    PWMInputSensingDirect.IsChecked = true;
                    PWMInputSensingCT.IsChecked = false;
                    PWMInputSensingEXT.IsChecked = false;
                    InputCTRatioTextBlock.Visibility = Visibility.Hidden;
                    InputCTRatioStackPanel.Visibility = Visibility.Hidden;
                    InputEXTScalingTextBlock.Visibility = Visibility.Hidden;
                    InputEXTScalingStackPanel.Visibility = Visibility.Hidden;
                    break;
                case CurrentSense.CurrentTransformer:
                    PWMInputSensingDirect.IsChecked = false;
                    PWMInputSensingCT.IsChecked = true;
                    PWMInputSensingEXT.IsChecked = false;
                    InputCTRatioTextBlock.Visibility = Visibility.Visible;
                    InputCTRatioStackPanel.Visibility = Visibility.Visible;
                    InputEXTScalingTextBlock.Visibility = Visibility.Hidden;
                    InputEXTScalingStackPanel.Visibility = Visibility.Hidden;
                    break;
                case CurrentSense.VoltageOutputTransducer:
                    PWMInputSensingDirect.IsChecked = false;
                    PWMInputSensingCT.IsChecked = false;
                    PWMInputSensingEXT.IsChecked = true;
                    InputCTRatioTextBlock.Visibility = Visibility.Hidden;
                    InputCTRatioStackPanel.Visibility = Visibility.Hidden;
                    InputEXTScalingTextBlock.Visibility = Visibility.Visible;
                    InputEXTScalingStackPanel.Visibility = Visibility.Visible;
                    break;
                // Any other enum value leaves all three buttons unchecked.
                default:
                    PWMInputSensingDirect.IsChecked = false;
                    PWMInputSensingCT.IsChecked = false;
                    PWMInputSensingEXT.IsChecked = false;
                    InputCTRatioTextBlock.Visibility = Visibility.Hidden;
                    InputCTRatioStackPanel.Visibility = Visibility.Hidden;
                    InputEXTScalingTextBlock.Visibility = Visibility.Hidden;
                    InputEXTScalingStackPanel.Visibility = Visibility.Hidden;
                    break;
            }

            // Handlers are reattached only after every IsChecked has been set, so later clicks by
            // the user are handled again.
            PWMInputSensingDirect.Checked += this.PWMInputSensingDirect_Checked;
            PWMInputSensingCT.Checked += this.PWMInputSensingCT_Checked;
            PWMInputSensingEXT.Checked += this.PWMInputSensingEXT_Checked;

            // The image is reloaded on every refresh, using the schematic name the wizard gives
            // for its current settings.
            string s = "/Images/Wizard/" + myWizard.SchematicName();
            InputSensingPageImage.Source = new BitmapImage(new Uri(s, UriKind.RelativeOrAbsolute));
        }

        private void UpdateWizard()
        {
            // Writes both fields back in the wizard's units, the ratio and the reciprocal, even
            // for the mode not selected.
            myWizard.InputCurrentScaling = (double)_InputCTPriCurrent / (double)_InputCTSecCurrent;
            myWizard.InputExtShuntScaling = 1.0/InputExtScaling;

            // If no button is checked, the wizard's sensing mode is left unchanged.
            if (PWMInputSensingDirect.IsChecked == true)
            {
                myWizard.InputSensing = CurrentSense.DirectMeasure;
            }
            else if (PWMInputSensingCT.IsChecked == true)
            {
                myWizard.InputSensing = CurrentSense.CurrentTransformer;
            }
            else if (PWMInputSensingEXT.IsChecked == true)
            {
                myWizard.InputSensing = CurrentSense.VoltageOutputTransducer;
            }
        }


    }
}
