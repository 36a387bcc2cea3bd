/*
 * Edits the ballast wizard's output settings: peak output current, ballast frequency, filament
 * choice and single or dual tube choice. The wizard object holds the values. When the page becomes
 * visible, UpdatePage copies them into the controls and decides which groups of controls show;
 * when it is hidden, UpdateWizard copies the controls back. Text box and mouse wheel handlers go
 * through the clamping PeakOutputCurrent and BallastFreq properties, while the radio button
 * handlers write to the wizard at once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using PowerLink;

namespace PowerStudio.Wizard
{
    /// <summary>
    /// Interaction logic for UcBallastWizardOutputPage.xaml
    /// </summary>
    public partial class UcBallastWizardOutputPage : UserControl
    {
        private Double _PeakOutputCurrent = 1.4;
        /// <summary>
        /// MinPeakCurrent is also the mouse wheel step, so each notch changes the peak current by
        /// 0.1.
        /// </summary>
        private const Double MinPeakCurrent              = 0.1;
        private const Double MaxPeakCurrent              = 30.0;
        /// <summary>
        /// Truncated to an int when copied to the wizard, so a typed 50.7 is stored there as 50.
        /// </summary>
        private Double _BallastFreq       = 50;
        private const Double MinBallastFreq = 10.0;
        private const Double MaxBallastFreq = 1000.0;
        private ClsBallastWizard myWizard;

        public UcBallastWizardOutputPage(ClsBallastWizard myW)
        {
             InitializeComponent();
             myWizard = myW;
        }


        public Double PeakOutputCurrent
        {
            get
            {
                return _PeakOutputCurrent;
            }
            // Clamps to 0.1 to 30 (45 becomes 30, for example), then writes the wizard and calls
            // UpdatePage, which refreshes the text box from the wizard's value.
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
                _PeakOutputCurrent = value;
                myWizard.PeakOutputCurrent = _PeakOutputCurrent;
                UpdatePage();
            }
        }

        private void PeakCurrentTextBox_LostFocus( object sender, RoutedEventArgs e )
        {
            // If the text does not parse, old is written back, which also restores the text box
            // through UpdatePage.
            Double val = _PeakOutputCurrent;
            Double old = _PeakOutputCurrent;
            if ( Double.TryParse( PeakCurrentTextBox.Text, out val ) )
            {
                PeakOutputCurrent = val;
            }
            else
            {
                PeakOutputCurrent = old;
            }
        }

        private void PeakCurrentTextBox_MouseWheel( object sender, MouseWheelEventArgs e )
        {
            Double val = _PeakOutputCurrent;
            Double old = _PeakOutputCurrent;
            // Text that is typed but not yet committed is parsed first, so the step applies to
            // what the box shows: with "2.0" typed over 1.4, one upward notch gives 2.1.
            if ( Double.TryParse( PeakCurrentTextBox.Text, out val ) )
            {
                PeakOutputCurrent = val;
            }
            else
            {
                PeakOutputCurrent = old;
            }
            if ( e.Delta > 0 )
            {
                PeakOutputCurrent += MinPeakCurrent;
                return;
            }
            if ( e.Delta < 0 )
            {
                PeakOutputCurrent -= MinPeakCurrent;
            } 
        }

        /// <summary>
        /// The radio handlers write the wizard at once, then UpdatePage redraws the page, including
        /// the image named by myWizard.SchematicName().
        /// </summary>
        private void WithFilamentRadioButton_Checked( object sender, RoutedEventArgs e )
        {
             myWizard.TubeWithFilaments = true;
             UpdatePage();
        }

        private void WithoutFilamentRadioButton_Checked( object sender, RoutedEventArgs e )
        {
             myWizard.TubeWithFilaments = false;
             UpdatePage();
        }

        private void SingleTubeRadioButton_Checked( object sender, RoutedEventArgs e )
        {
             myWizard.IsDualTube = false;
             UpdatePage();
        }

        private void DualTubeRadioButton_Checked( object sender, RoutedEventArgs e )
        {
             myWizard.IsDualTube = true;
             UpdatePage();
        }

        public Double BallastFreq
        {
             get
             {
                  return _BallastFreq;
             }
             set
             {
                  // Clamps to 10 to 1000 (5 becomes 10, for example). Unlike PeakOutputCurrent, it
                  // sets the text box directly instead of calling UpdatePage.
                  if ( value > MaxBallastFreq )
                  {
                      value = MaxBallastFreq;
                  }
                  if ( value < MinBallastFreq )
                  {
                      value = MinBallastFreq;
                  }
                  _BallastFreq = value;
                  BallastFreqTextBox.Text = _BallastFreq.ToString( "0.0" );
                  myWizard.BallastModeFrequency = (int)_BallastFreq;
             }
        }

        private void BallastFreqTextBox_LostFocus( object sender, RoutedEventArgs e )
        {
            Double val = _BallastFreq;
            Double old = _BallastFreq;
            if ( Double.TryParse( BallastFreqTextBox.Text, out val ) )
            {
                BallastFreq = val;
            }
            else
            {
                BallastFreq = old;
            }
        }

        private void BallastFreqTextBox_MouseWheel( object sender, MouseWheelEventArgs e )
        {
            if ( e.Delta > 0 )
            {
                // Steps by 1 from the stored value; unlike the peak current wheel handler, it
                // ignores uncommitted text in the box and overwrites it.
                BallastFreq = BallastFreq + 1.0;
            }
            if ( e.Delta < 0 )
            {
                BallastFreq = BallastFreq - 1.0;
            }
        }

        private void BallastOutputPage_IsVisibleChanged( object sender, DependencyPropertyChangedEventArgs e )
        {
            // Showing the page pulls values from the wizard and hiding it pushes them back, so the
            // wizard holds the current values while pages are switched.
            if ( BallastOutputPage.IsVisible )
            {
                UpdatePage();
            }
            else
            {
                UpdateWizard();
            }
        }

        #region Private methods
        private Visibility DualTubeVisible
        {
            set
            {
                 SingleOrDualTubeTextBlock.Visibility = value;
                 SingleTubeRadioButton.Visibility     = value;
                 DualTubeRadioButton.Visibility       = value;
            }
        }

        private Visibility LineFrequencyVisible
        {
            set
            {
                BallastFreqTextBlock.Visibility  = value;
                BallastFreqStackPanel.Visibility = value;
            }
        }
        #endregion

        #region Methods for ClsWizard child class
        private void UpdatePage()
        {
            // The Checked handlers are detached while IsChecked is set from the wizard, because a
            // handler that fired would write the wizard and call UpdatePage again from inside this
            // call.
            WithoutFilamentRadioButton.Checked -= WithoutFilamentRadioButton_Checked;
            WithFilamentRadioButton.Checked    -= WithFilamentRadioButton_Checked;

            // The page's fields are reloaded from the wizard, so a frequency entered as 50.7 reads
            // back as 50.
            _PeakOutputCurrent = myWizard.PeakOutputCurrent;
            _BallastFreq = myWizard.BallastModeFrequency;
            PeakCurrentTextBox.Text = myWizard.PeakOutputCurrent.ToString( "0.0" );
            BallastFreqTextBox.Text = myWizard.BallastModeFrequency.ToString( "0.0" );
            WithoutFilamentRadioButton.IsChecked = ! myWizard.TubeWithFilaments;
            WithFilamentRadioButton.IsChecked    = myWizard.TubeWithFilaments;
            //Connect handlers:
            WithFilamentRadioButton.Checked += WithFilamentRadioButton_Checked;
            WithoutFilamentRadioButton.Checked += WithoutFilamentRadioButton_Checked;

            //LineFrequency visibility:
            if (( myWizard.InstrumentType == InstrumentType.PowerAnalyzer ) ||
                ( myWizard.InstrumentType == InstrumentType.PowerMeter ))
            {
                // The line frequency controls are hidden for PowerAnalyzer and PowerMeter and
                // shown for every other instrument type.
                LineFrequencyVisible = Visibility.Collapsed;
            }
            else
            {
                LineFrequencyVisible = Visibility.Visible;
            }

            //DualTube / SingleTube visibility:
            if (( ( myWizard.WizardID == WizID.BallastOutput ) &&
                ( myWizard.Instrument.PMIdentity.FittedChannels.Count >= 2 ) )
                ||
                ( ( myWizard.WizardID == WizID.BallastEfficiency ) &&
                ( myWizard.Instrument.PMIdentity.FittedChannels.Count >= 3 ) ) )
            {
                // The tube choice shows for BallastOutput with at least two fitted channels, or
                // for BallastEfficiency with at least three; BallastEfficiency with two channels
                // hides it, for example.
                DualTubeVisible = Visibility.Visible;
                // Each tube handler is detached only around its own IsChecked assignment, for the
                // same re-entry reason as the filament buttons.
                SingleTubeRadioButton.Checked -= SingleTubeRadioButton_Checked;
                SingleTubeRadioButton.IsChecked = !myWizard.IsDualTube;
                SingleTubeRadioButton.Checked += SingleTubeRadioButton_Checked;
                DualTubeRadioButton.Checked -= DualTubeRadioButton_Checked;
                DualTubeRadioButton.IsChecked = myWizard.IsDualTube;
                DualTubeRadioButton.Checked += DualTubeRadioButton_Checked;
            }
            else
            {
                // Hidden tube buttons keep their last IsChecked values, and UpdateWizard still
                // reads them.
                DualTubeVisible = Visibility.Collapsed;
            }

            // The image path is "/Images/Wizard/" followed by the wizard's SchematicName result.
            String imageURI      = "/Images/Wizard/" + myWizard.SchematicName();
            BallastOutputPageImage.Source = new BitmapImage( new Uri( imageURI, UriKind.RelativeOrAbsolute ) );
        }

        private void UpdateWizard()
        {
            // Copies the page's fields back to the wizard; the frequency is truncated to an int
            // here as well.
            myWizard.PeakOutputCurrent    = _PeakOutputCurrent;
            myWizard.BallastModeFrequency = (int)_BallastFreq;
            // When neither button of a pair is checked, the wizard's value is left as it was.
            if (( WithFilamentRadioButton.IsChecked ?? false ) == true)
            {
                myWizard.TubeWithFilaments = true;
            }
            else
            {
                if (( WithoutFilamentRadioButton.IsChecked ?? false ) == true)
                {
                    myWizard.TubeWithFilaments = false;
                }
            }
            if (( DualTubeRadioButton.IsChecked ?? false ) == true)
            {
                myWizard.IsDualTube = true;
            }
            else
            {
                if (( SingleTubeRadioButton.IsChecked ?? false ) == true)
                {
                    myWizard.IsDualTube = false;
                }
            }
        }
        #endregion
    }
}
