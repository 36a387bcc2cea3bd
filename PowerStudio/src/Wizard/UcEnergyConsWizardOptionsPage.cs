/*
 * Edits the energy consumption wizard's power factor options: whether VAr compensation is
 * requested and the target power factor. Like the ballast output page, it reloads from
 * ClsEnergyConsWizard when shown and writes back when hidden. The compensation radio buttons show
 * only for DryCal instruments, and the target box shows only while compensation is requested.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace PowerStudio.Wizard
{
    public partial class UcEnergyConsWizardOptionsPage : UserControl
    {
        /// <summary>
        /// Mirrors myWizard.TargetPF; the TargetPF setter keeps it between MinTragetPF and
        /// MaxTargetPF.
        /// </summary>
        private Double _TargetPF     = 1;
        private const Double MaxTargetPF                   = 1.0;
        /// <summary>
        /// MinTragetPF is also the mouse wheel step of 0.1.
        /// </summary>
        private const Double MinTragetPF                   = 0.1;
        private ClsEnergyConsWizard myWizard;

        public UcEnergyConsWizardOptionsPage(ClsEnergyConsWizard myW)
        {
            InitializeComponent();
            myWizard = myW;
        }

        /// <summary>
        /// Each choice is written to the wizard at once, and UpdatePage then shows or hides the
        /// target box to match.
        /// </summary>
        private void PFCompensationYesRadioButton_Checked( object sender, RoutedEventArgs e )
        {
            myWizard.CVARsRequested = true;
            UpdatePage();
        }

        private void NoPFCompensationRadioButton_Checked( object sender, RoutedEventArgs e )
        {
            myWizard.CVARsRequested = false;
            UpdatePage();
        }


        
        public Double TargetPF
        {
            get
            {
                return _TargetPF;
            }
            set
            {
                // Clamps to 0.1 to 1.0 (1.5 becomes 1.0, for example), then shows one decimal in
                // the text box and gives the wizard the full value.
                if ( value > MaxTargetPF )
                {
                    value = MaxTargetPF;
                }
                if ( value < MinTragetPF )
                {
                    value = MinTragetPF;
                }
                _TargetPF = value;
                TargetPFTextBox.Text = _TargetPF.ToString( "0.0" );
                myWizard.TargetPF = _TargetPF;
            }
        }

        private void TargetPFTextBox_LostFocus( object sender, RoutedEventArgs e )
        {
            Double val = _TargetPF;
            Double old = _TargetPF;
            // Text that does not parse restores the previous value and, through the setter, the
            // text box.
            if ( Double.TryParse( TargetPFTextBox.Text, out val ) )
            {
                TargetPF = val;
            }
            else
            {
                TargetPF = old;
            }
        }

        private void TargetPFTextBox_MouseWheel( object sender, MouseWheelEventArgs e )
        {
            // Steps from the stored value and ignores uncommitted text; at 1.0 an upward notch
            // gives 1.1, which is clamped back to 1.0.
            if ( e.Delta > 0 )
            {
                TargetPF = TargetPF + MinTragetPF;
            }
            if ( e.Delta < 0 )
            {
                TargetPF = TargetPF - MinTragetPF;
            }
        }

        private void EnergyConsOptionsPage_IsVisibleChanged( object sender, DependencyPropertyChangedEventArgs e )
        {
            // Shown means load from the wizard and hidden means store into it, so edits made here
            // reach the TargetPF and CVARsRequested values that FinishWizard reads.
            if ( EnergyConsOptionsPage.IsVisible )
            {
                UpdatePage();
            }
            else
            {
                UpdateWizard();
            }
        }

        #region Private methods
        private Visibility PFCompensationVisible
        {
            set
            {
                PFCompensationTextBlock.Visibility = value;
                PFCompensationYesRadioButton.Visibility = value;
                NoPFCompensationRadioButton.Visibility = value;
            }
        }

        private Visibility TargetPFVisible
        {
            set
            {
                TargetPFTextBlock.Visibility = value;
                TargetPFStackPanel.Visibility = value;
            }
        }
        #endregion

        #region Methods for ClsWizard child class
        private void UpdatePage()
        {
            // The handlers are detached while IsChecked is set from the wizard, so the assignment
            // does not call back into the wizard and into UpdatePage.
            PFCompensationYesRadioButton.Checked -= PFCompensationYesRadioButton_Checked;
            NoPFCompensationRadioButton.Checked -= NoPFCompensationRadioButton_Checked;
            //PFCompensation radio buttons viisbility:
            if ( myWizard.InstrumentType == PowerLink.InstrumentType.DryCal )
            {
                // Only DryCal shows the compensation choice, matching FinishWizard, which applies
                // CVAr only for DryCal.
                PFCompensationVisible = Visibility.Visible;
            }
            else
            {
                PFCompensationVisible = Visibility.Collapsed;
            }

            // IsChecked is set even when the buttons are collapsed, so for other instrument types
            // UpdateWizard reads back the wizard's own value.
            PFCompensationYesRadioButton.IsChecked = myWizard.CVARsRequested;
            NoPFCompensationRadioButton.IsChecked  = ! myWizard.CVARsRequested;
            _TargetPF = myWizard.TargetPF;
            if ( myWizard.CVARsRequested )
            {
                // The box is refilled from the wizard's value, which _TargetPF now holds.
                TargetPFTextBox.Text = myWizard.TargetPF.ToString( "0.0" );
                TargetPFVisible      = Visibility.Visible;
            }
            else
            {
                // While the target box is collapsed, _TargetPF keeps the wizard's value, and
                // UpdateWizard writes it back unchanged.
                TargetPFVisible = Visibility.Collapsed;
            }
            PFCompensationYesRadioButton.Checked += PFCompensationYesRadioButton_Checked;
            NoPFCompensationRadioButton.Checked  += NoPFCompensationRadioButton_Checked;
            //Image:
            String imageURI       = "/Images/Wizard/" + myWizard.SchematicName();
            EnergyConsOptionsImage.Source = new BitmapImage( new Uri( imageURI, UriKind.RelativeOrAbsolute ) );
        }

        private void UpdateWizard()
        {
            myWizard.TargetPF = _TargetPF;
            // A null IsChecked counts as not checked, so compensation is then recorded as not
            // requested.
            if ( ( PFCompensationYesRadioButton.IsChecked ?? false ) == true )
            {
                myWizard.CVARsRequested = true;
            }
            else
            {
                myWizard.CVARsRequested = false;
            }
        }
        #endregion
    }
}
