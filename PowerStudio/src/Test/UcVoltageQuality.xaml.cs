/*
 * Colours three reading boxes by whether the watched test's VoltsReading, VthcReading and
 * VcfReading lie within limits. Setting MainTest subscribes ReadingChanged to that test's
 * PropertyChanged. On each change, a reading's box turns red when the reading is out of range,
 * orange when it is back in range after having been out, and black otherwise. A TestDateTime
 * change clears the three sticky flags, so later in-range readings turn black again.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;

namespace PowerStudio.Test
{
    /// <summary>
    /// Interaction logic for UcVoltageQuality.xaml
    /// </summary>
    public partial class UcVoltageQuality : UserControl, INotifyPropertyChanged
    {
        #region Members
        private ClsLPSTest _MainTest;
        /// <summary>
        /// These flags are sticky: each is set when its reading goes out of range and is kept until
        /// a TestDateTime change. While a flag is set, a recovered reading shows orange rather than
        /// black.
        /// </summary>
        private bool bVcfOverDeviation = false;
        private bool bThcfOverDeviation = false;
        private bool bVrmsOverDeviation = false;

        #region Implement INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged(object sender, string propertyName)
        {
            // if a property has been registered, then fire the event
            if (PropertyChanged != null)
                PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #endregion

        #region Properties
        /// <summary>
        /// 
        /// Lps Main test to monitor for changes
        /// 
        /// </summary>
        public ClsLPSTest MainTest
        {
            get { return _MainTest; }
            set
            {
                _MainTest = value;
                // The handler is attached through value, so assigning null throws here.
                _MainTest.PropertyChanged += new PropertyChangedEventHandler(ReadingChanged);
            }
        }
        #endregion

        /// <summary>
        /// 
        /// Determine if TNC or CF readings are over limits.
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ReadingChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "VoltsReading")
            {
                // The band is ±1% of NominalVoltage with strict comparisons. For a nominal of 230,
                // the box turns red below 227.7 or above 232.3, and exactly 227.7 or 232.3 counts
                // as in range.
                if (MainTest.VoltsReading > 1.01 * MainTest.NominalVoltage || MainTest.VoltsReading < 0.99 * MainTest.NominalVoltage)
                {
                    voltsTxtBox.Foreground = Brushes.Red;
                    bVrmsOverDeviation = true;
                }
                else
                {
                    if (bVrmsOverDeviation)
                    {
                        voltsTxtBox.Foreground = Brushes.Orange;
                    }
                    else
                    {
                        voltsTxtBox.Foreground = Brushes.Black;
                    }
                }
            }
            else if (e.PropertyName == "VthcReading")
            {
                // This is a magnitude test, so -2.5 and 2.5 both turn red, while exactly 2.00
                // stays in range.
                if (System.Math.Abs(MainTest.VthcReading) > 2.00)
                {
                    vthcTxtBox.Foreground = Brushes.Red;
                    bThcfOverDeviation = true;
                }
                else
                {
                    if (bThcfOverDeviation)
                    {
                        vthcTxtBox.Foreground = Brushes.Orange;
                    }
                    else
                    {
                        vthcTxtBox.Foreground = Brushes.Black;
                    }
                }
            }
            else if (e.PropertyName == "VcfReading")
            {
                // The in-range band is 1.34 to 1.49 inclusive, so 1.50 or 1.33 turns red.
                if (MainTest.VcfReading > 1.49 || MainTest.VcfReading < 1.34)
                {
                    vcfTxtBox.Foreground = Brushes.Red;
                    bVcfOverDeviation = true;
                }
                else
                {
                    if (bVcfOverDeviation)
                    {
                        vcfTxtBox.Foreground = Brushes.Orange;
                    }
                    else
                    {
                        vcfTxtBox.Foreground = Brushes.Black;
                    }
                }
            }
            else if (e.PropertyName == "TestDateTime")
            {
                // Only the flags reset here. Each box keeps its current colour until its reading
                // next changes.
                bVcfOverDeviation = false;
                bThcfOverDeviation = false;
                bVrmsOverDeviation = false;
            }
        }

        public UcVoltageQuality()
        {
            InitializeComponent();
        }
    }
}
