/*
 * Shows measurement uncertainty for a ClsLPSTest and colours the uncertainty text by comparing it
 * with its limit. Setting MainTest subscribes to the test's property changes. Each WattsReading
 * change recomputes MCR, Ures and Ulim, each raising PropertyChanged. A TestDateTime change clears
 * the remembered over-limit state.
 */
using System.Windows.Controls;
using System.Windows;
using PowerLink;
using System.ComponentModel;
using System.Windows.Media;
using Microsoft.VisualBasic;

namespace PowerStudio.Test
{
    /// <summary>
    /// Interaction logic for UcUncertainty.xaml
    /// </summary>
    public partial class UcUncertainty : UserControl,INotifyPropertyChanged
    {
        /// <summary>
        /// Stays true once Ures has gone over Ulim, until a TestDateTime change resets it.
        /// </summary>
        private bool bUresOverDeviation = false;

        public UcUncertainty()
        {
            InitializeComponent();
        }

        private ClsLPSTest _MainTest;
        public ClsLPSTest MainTest
        {
            get
            {
                return _MainTest;
            }
            set
            {
                _MainTest = value;
                // Each assignment adds another handler to the assigned test.
                _MainTest.PropertyChanged +=
                        new System.ComponentModel.PropertyChangedEventHandler(ReadingChanged);
            }

        }
        private double _MCR;
        public double MCR
        {
            get
            {
                return _MCR;
            }
            set
            {
                _MCR = value;
                onPropertyChanged(this, "MCR");
            }
        }
        private double _Ulim;
        public double Ulim
        {
            get
            {
                return _Ulim;
            }
            private set
            {
                _Ulim = value;
                onPropertyChanged(this, "Ulim");
            }
        }
        private double _Ures;
        public double Ures
        {
            get
            {
                return _Ures;
            }
            private set
            {
                _Ures = value;
                onPropertyChanged(this, "Ures");
            }
        }
        
        /// <summary>
        /// Text colour: red while Ures &gt; Ulim, orange after it has returned within the limit in
        /// the same test, black if it never went over.
        /// </summary>
        public void ReadingChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "WattsReading")
            {
                //Calculate the Measurement Confidence Ratio
                //MCR = ACF / PF

                MCR = MainTest.AcfReading / MainTest.PFReading;
                // MCR comes from double division, so a PFReading of zero gives Infinity or NaN
                // rather than an exception.
                Ures = MainTest.WattsUncertainty;
                Ulim = MainTest.WattsUncertLimit;

                // Ures equal to Ulim counts as within the limit.
                if (Ures>Ulim)
                {
                    bUresOverDeviation = true;
                    uresTxtBox.Foreground = Brushes.Red;                
                }
                else
                {
                     if(bUresOverDeviation)
                     {
                         uresTxtBox.Foreground = Brushes.Orange;
                         // Returning leaves the text orange until a TestDateTime change clears the
                         // flag.
                         return;
                     }

                     uresTxtBox.Foreground = Brushes.Black;
                }

            }
            else if (e.PropertyName == "TestDateTime")
            {
                bUresOverDeviation = false;
            }
        }
      
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when at least one handler is attached.
        /// </summary>
        private void onPropertyChanged(object sender, string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
   
}
