using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace PowerStudio.Wizard
{
    /// <summary>
    /// Interaction logic for UcEnergyConsWizardConfigPage.xaml
    /// Sets the supply wiring (Is3Phase, Is3Phase4Wire), the peak current and whether the total
    /// power of all phases is requested, all of which ClsEnergyConsWizard reads on Finish.
    /// </summary>
    public partial class UcEnergyConsWizardConfigPage : UserControl
    {
        /// <summary>
        /// Valid range is 0.1 A to 30 A. The minimum is also the mouse-wheel step size. The
        /// starting value matches the wizard's PeakCurrent and the box's initial "10.0".
        /// </summary>
        private const Double MinPeakCurrent = 0.1;
        private const Double MaxPeakCurrent = 30.0;
        private Double _PeakCurrent = 10;
        private ClsEnergyConsWizard myWizard;

        public UcEnergyConsWizardConfigPage(ClsEnergyConsWizard myW)
        {
            InitializeComponent();
            myWizard = myW;
        }

        /// <summary>
        /// Clamped to 0.1..30 A, so 45 becomes 30 and 0 becomes 0.1. The wizard is updated before
        /// UpdatePage, which refills the box from it.
        /// </summary>
        public Double PeakCurrent
        {
            get
            {
                return _PeakCurrent;
            }
            set
            {
                if ( value > MaxPeakCurrent )
                {
                    value = MaxPeakCurrent;
                }
                if ( value < MinPeakCurrent )
                {
                    value = MinPeakCurrent;
                }
                _PeakCurrent = value;
                myWizard.PeakCurrent = _PeakCurrent;
                UpdatePage();
            }
        }

        private void PeakCurrentTextBox_LostFocus( object sender, RoutedEventArgs e )
        {
            Double val = _PeakCurrent;
            Double old = _PeakCurrent;
            if ( Double.TryParse( PeakCurrentTextBox.Text, out val ) )
            {
                PeakCurrent = val;
            }
            else
            {
                PeakCurrent = old;
            }
        }

        private void PeakCurrentTextBox_MouseWheel( object sender, MouseWheelEventArgs e )
        {
            Double val = _PeakCurrent;
            Double old = _PeakCurrent;
            // Typed text is committed first, so the step starts from what the box shows.
            if ( Double.TryParse( PeakCurrentTextBox.Text, out val ) )
            {
                PeakCurrent = val;
            }
            else
            {
                PeakCurrent = old;
            }
            if ( e.Delta > 0 )
            {
                PeakCurrent += MinPeakCurrent;
            }
            else if ( e.Delta < 0 )
            {
                PeakCurrent -= MinPeakCurrent;
            }
        }

        private void SinglePhaseRadioButton_Checked( object sender, RoutedEventArgs e )
        {
            myWizard.Is3Phase      = false;
            myWizard.Is3Phase4Wire = false;
            UpdatePage();
        }

        private void ThreePhase3WireRadioButton_Checked( object sender, RoutedEventArgs e )
        {
            myWizard.Is3Phase      = true;
            myWizard.Is3Phase4Wire = false;
            UpdatePage();
        }

        private void ThreePhase4WireRadioButton_Checked( object sender, RoutedEventArgs e )
        {
            myWizard.Is3Phase      = true;
            myWizard.Is3Phase4Wire = true;
            UpdatePage();
        }

        private void TotalPowerCheckBox_Changed( object sender, RoutedEventArgs e )
        {
            myWizard.TotalPowerRequested = ( TotalPowerCheckBox.IsChecked == true );
        }

        private void EnergyConsConfigPage_IsVisibleChanged( object sender, DependencyPropertyChangedEventArgs e )
        {
            // When shown, the page reloads from the wizard. When hidden, it copies its choices
            // back.
            if ( EnergyConsConfigPage.IsVisible )
            {
                UpdatePage();
            }
            else
            {
                UpdateWizard();
            }
        }

        #region Private methods
        private Visibility WiringVisible
        {
            set
            {
                WiringTextBlock.Visibility            = value;
                SinglePhaseRadioButton.Visibility     = value;
                ThreePhase3WireRadioButton.Visibility = value;
                ThreePhase4WireRadioButton.Visibility = value;
            }
        }
        #endregion

        #region Methods for ClsWizard child class
        /// <summary>
        /// The wiring offered follows the fitted channels, one per connection row of the last
        /// page: a single channel allows single phase only, two add 3 phase 3 wire and three add 3
        /// phase 4 wire. The total power choice is offered for three phase only.
        /// </summary>
        private void UpdatePage()
        {
            _PeakCurrent = myWizard.PeakCurrent;
            PeakCurrentTextBox.Text = myWizard.PeakCurrent.ToString( "0.0" );

            int channels = myWizard.Instrument.PMIdentity.FittedChannels.Count;
            if ( channels < 2 )
            {
                myWizard.Is3Phase = false;
            }
            if ( ( channels < 3 ) || ! myWizard.Is3Phase )
            {
                myWizard.Is3Phase4Wire = false;
            }
            if ( ! myWizard.Is3Phase )
            {
                myWizard.TotalPowerRequested = false;
            }

            WiringVisible = ( channels >= 2 ) ? Visibility.Visible : Visibility.Collapsed;
            if ( channels < 3 )
            {
                ThreePhase4WireRadioButton.Visibility = Visibility.Collapsed;
            }
            TotalPowerCheckBox.Visibility = myWizard.Is3Phase ? Visibility.Visible : Visibility.Collapsed;

            // Handlers are detached so that setting IsChecked below does not write back to the
            // wizard and call UpdatePage again.
            SinglePhaseRadioButton.Checked     -= SinglePhaseRadioButton_Checked;
            ThreePhase3WireRadioButton.Checked -= ThreePhase3WireRadioButton_Checked;
            ThreePhase4WireRadioButton.Checked -= ThreePhase4WireRadioButton_Checked;
            SinglePhaseRadioButton.IsChecked     = ! myWizard.Is3Phase;
            ThreePhase3WireRadioButton.IsChecked = myWizard.Is3Phase && ! myWizard.Is3Phase4Wire;
            ThreePhase4WireRadioButton.IsChecked = myWizard.Is3Phase && myWizard.Is3Phase4Wire;
            SinglePhaseRadioButton.Checked     += SinglePhaseRadioButton_Checked;
            ThreePhase3WireRadioButton.Checked += ThreePhase3WireRadioButton_Checked;
            ThreePhase4WireRadioButton.Checked += ThreePhase4WireRadioButton_Checked;

            TotalPowerCheckBox.Checked   -= TotalPowerCheckBox_Changed;
            TotalPowerCheckBox.Unchecked -= TotalPowerCheckBox_Changed;
            TotalPowerCheckBox.IsChecked = myWizard.TotalPowerRequested;
            TotalPowerCheckBox.Checked   += TotalPowerCheckBox_Changed;
            TotalPowerCheckBox.Unchecked += TotalPowerCheckBox_Changed;

            // The schematic follows the wiring, so it is reloaded on every update.
            String imageURI = "/Images/Wizard/" + myWizard.SchematicName();
            EnergyConsConfigImage.Source = new BitmapImage( new Uri( imageURI, UriKind.RelativeOrAbsolute ) );
        }

        private void UpdateWizard()
        {
            myWizard.PeakCurrent = _PeakCurrent;
        }
        #endregion
    }
}
