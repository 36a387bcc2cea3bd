/*
 * Edits the peak input current held by the LED wizard object through one text box, keeping the
 * value between 0.1 and 30. Typed text is committed when the box loses focus, and the mouse wheel
 * first commits the typed text and then steps it by 0.1. Each accepted value goes straight to the
 * wizard, and UpdatePage reads it back, rewrites the box and reloads the schematic image. Showing
 * the page reloads it from the wizard, and hiding it writes the page's value back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace PowerStudio.Wizard
{
    /// <summary>
    /// Interaction logic for UcLedWizardInputPage.xaml
    /// </summary>
    public partial class UcLedWizardInputPage : UserControl
    {
        /// <summary>
        /// Also used as the mouse-wheel step, so the smallest allowed value and the step size
        /// change together.
        /// </summary>
        const double MinPeakCurrent = 0.1;
        const double MaxPeakCurrent = 30;

        double _PeakInputCurrent = 1.5;
        ClsLedWizard myWizard;

        public UcLedWizardInputPage(ClsLedWizard myW)
        {
            InitializeComponent();
            myWizard = myW;
        }

        public double PeakInputCurrent
        {
            set
            {
                // Out-of-range input is clamped, not rejected: 45 becomes 30 and 0 becomes 0.1.
                if (value > MaxPeakCurrent) value = MaxPeakCurrent;
                if (value < MinPeakCurrent) value = MinPeakCurrent;

                _PeakInputCurrent = value;
                myWizard.PeakInputCurrent = _PeakInputCurrent;
                // UpdatePage reloads the field from the wizard and rewrites the box with one
                // decimal, so a typed 1.23 shows as 1.2.
                UpdatePage();
            }
            get
            {
                return _PeakInputCurrent;
            }
        }

        private void PeakCurrentTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // If parsing fails, the last good value is set again, so the setter rewrites the box
            // and the bad text is discarded.
            double SavedVal = _PeakInputCurrent;
            double Incoming = _PeakInputCurrent;

            if (Double.TryParse(PeakCurrentTextBox.Text, out Incoming))
            {
                PeakInputCurrent = Incoming;
            }
            else
            {
                PeakInputCurrent = SavedVal;
            }
        }

        private void PeakCurrentTextBox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            double SavedVal = _PeakInputCurrent;
            double Incoming = _PeakInputCurrent;

            // try to parse key info in control
            if (Double.TryParse(PeakCurrentTextBox.Text, out Incoming))
            {
                PeakInputCurrent = Incoming;
            }
            // else whatever the value is in memory
            else
            {
                PeakInputCurrent = SavedVal;
            }

            // mouse wheel delta tells us which way its going
            if (e.Delta > 0)
            {
                // The += goes through the getter and setter, so the step is clamped too: 29.95
                // steps to 30, not 30.05.
                PeakInputCurrent += MinPeakCurrent;
            }
            else if (e.Delta < 0)
            {
                PeakInputCurrent -= MinPeakCurrent;
            }
        }

        private void LedInputPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (LedInputPage.IsVisible)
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
            // Keeps the field equal to the wizard's value, so the page shows and steps from what
            // the wizard holds.
            _PeakInputCurrent = myWizard.PeakInputCurrent;
            PeakCurrentTextBox.Text = myWizard.PeakInputCurrent.ToString("0.0");

            string s = "/Images/Wizard/" + myWizard.SchematicName();
            LedInputPageImage.Source = new BitmapImage(new Uri(s, UriKind.RelativeOrAbsolute));
        }

        private void UpdateWizard()
        {
            myWizard.PeakInputCurrent = _PeakInputCurrent;
        }


    }
}
