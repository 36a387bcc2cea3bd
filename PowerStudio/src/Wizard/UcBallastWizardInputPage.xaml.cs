/*
 * A wizard page for entering the peak input current, kept within 0.1 to 30.0 and mirrored into the
 * shared wizard object. Edits through the text box or the mouse wheel go through the
 * PeakInputCurrent setter, which clamps, pushes to the wizard and redraws the page from the
 * wizard's values. Showing the page reloads from the wizard; hiding it writes the local value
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
    /// Interaction logic for UcBallastWizardInputPage.xaml
    /// </summary>
    public partial class UcBallastWizardInputPage : UserControl
    {
        public double PeakInputCurrent
        {
          get
          {
            return _PeakInputCurrent;
          }
          set
          {
            // Example: 45 is stored as 30.0 and 0 as 0.1.
            if (value > MaxPeakCurrent)
            {
              value = MaxPeakCurrent;
            }
            if (value < MinPeakCurrent)
            {
              value = MinPeakCurrent;
            }
            _PeakInputCurrent = value;
            myWizard.PeakInputCurrent = _PeakInputCurrent;
            // UpdatePage reads the value back from the wizard, and the text box shows it with one
            // decimal place.
            UpdatePage();
          }
        }

        public UcBallastWizardInputPage(ClsBallastWizard myW)
        {
            InitializeComponent();
            // The wizard must be set before any setter or visibility change runs, since UpdatePage
            // and UpdateWizard dereference it.
            myWizard = myW;
        }

        private ClsBallastWizard myWizard;
        private const double MinPeakCurrent = 0.1;
        private const double MaxPeakCurrent = 30.0;
        private double _PeakInputCurrent = 1.5;

        private void PeakCurrentTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
          double oldValue = _PeakInputCurrent;
          double newValue = _PeakInputCurrent;
          // Parsing uses the current culture; unparseable text restores the old value and rewrites
          // the box.
          if (Double.TryParse(PeakCurrentTextBox.Text, out newValue))
          {
            PeakInputCurrent = newValue;
          }
          else
          {
            PeakInputCurrent = oldValue;
          }
        }

        private void PeakCurrentTextBox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
          double oldValue = _PeakInputCurrent;
          double newValue = _PeakInputCurrent;

          if (Double.TryParse(PeakCurrentTextBox.Text, out newValue))
          {
            PeakInputCurrent = newValue;
          }
          else
          {
            PeakInputCurrent = oldValue;
          }

          // The typed text is committed first, then each wheel event moves the value by 0.1 in the
          // wheel's direction, still subject to the clamp.
          if (e.Delta > 0)
          {
            PeakInputCurrent = PeakInputCurrent + 0.1;
          }
          else if (e.Delta < 0)
          {
            PeakInputCurrent = PeakInputCurrent - 0.1;
          }
        }

        private void BallastInputPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
          if (BallastInputPage.IsVisible == true)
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
          _PeakInputCurrent = myWizard.PeakInputCurrent;
          PeakCurrentTextBox.Text = myWizard.PeakInputCurrent.ToString("0.0");
          // refresh schematic image
          String s = "/Images/Wizard/" + myWizard.SchematicName();
          // The image path joins /Images/Wizard/ with the wizard's schematic name, so the picture
          // follows the wizard's current configuration.
          BallastInputPageImage.Source = new BitmapImage(new Uri(s, UriKind.RelativeOrAbsolute)); 
        }

        private void UpdateWizard()
        {
          myWizard.PeakInputCurrent = _PeakInputCurrent;
        }
    }
}
