/*
 * Wizard page where the user sets the peak output current. Typed values and mouse-wheel steps both
 * go through the PeakOutputCurrent setter, which clamps the value, copies it into the shared
 * wizard object and redraws the page. When the page becomes visible it reloads from the wizard,
 * and when it is hidden it writes its field back.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Input;

namespace PowerStudio.Wizard
{
    /// <summary>
    /// Interaction logic for UcLedWizardOutputPage.xaml
    /// </summary>
    public partial class UcLedWizardOutputPage : UserControl
    {
        private const double MinPeakCurrent = 0.1;
        private const double MaxPeakCurrent = 30.0;
        private double _PeakOutputCurrent = 1.4;
        private ClsLedWizard myWizard;

        public UcLedWizardOutputPage(ClsLedWizard myW)
        {
            InitializeComponent();
            myWizard = myW;
        }

        public double PeakOutputCurrent
        {
            get
            {
                return _PeakOutputCurrent;
            }
            set
            {
                // Out-of-range values are pulled to the nearest limit: entering 45 stores 30.0,
                // and entering 0 stores 0.1.
                if (value > MaxPeakCurrent)
                    value = MaxPeakCurrent;
                if (value < MinPeakCurrent)
                    value = MinPeakCurrent;

                _PeakOutputCurrent = value;

                // The wizard must be written before UpdatePage runs, because UpdatePage reads the
                // value back from the wizard.
                myWizard.PeakOutputCurrent = _PeakOutputCurrent;

                UpdatePage();
            }
        }

        void PeakCurrentTextBox_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            double OldValue = _PeakOutputCurrent;
            double NewValue = _PeakOutputCurrent;

            if (double.TryParse(PeakCurrentTextBox.Text, out NewValue))
            {
                PeakOutputCurrent = NewValue;
            }
            else
            {
                // Text that cannot be parsed reapplies the previous value, and UpdatePage then
                // puts that value back into the box.
                PeakOutputCurrent = OldValue;
            }
        }

        void PeakCurrentTextBox_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            double OldValue = _PeakOutputCurrent;
            double NewValue = _PeakOutputCurrent;

            // Text typed but not yet committed by losing focus is applied first, so the wheel step
            // starts from what the box shows.
            if (double.TryParse(PeakCurrentTextBox.Text, out NewValue))
            {
                PeakOutputCurrent = NewValue;
            }
            else
            {
                PeakOutputCurrent = OldValue;
            }

            // Each notch moves the value by 0.1 (for example 1.4 to 1.5), and the step still
            // passes through the setter's clamping.
            if (e.Delta > 0)
            {
                PeakOutputCurrent += MinPeakCurrent;
            }
            else if (e.Delta < 0)
            {
                PeakOutputCurrent -= MinPeakCurrent;
            }
        }

        void LedOutputPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (LedOutputPage.IsVisible)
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
            // Update controls
            _PeakOutputCurrent = myWizard.PeakOutputCurrent;
            // Shown with one decimal place.
            PeakCurrentTextBox.Text = myWizard.PeakOutputCurrent.ToString("0.0");

            // Update schematic
            string ImageName = "/Images/Wizard/" + myWizard.SchematicName();
            // The schematic depends on the wizard's current setup, so it is reloaded on every
            // refresh.
            LedOutputPageImage.Source = new BitmapImage(new System.Uri(ImageName, System.UriKind.RelativeOrAbsolute));
        }

        private void UpdateWizard()
        {
            myWizard.PeakOutputCurrent = _PeakOutputCurrent;
        }
    }
}
