using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;

namespace PowerStudio.Test
{
    /// <summary>
    /// Interaction logic for UcPowerStability.xaml
    /// Shows whether the test's power reading is stable, by the sampling method of IEC 62301 Ed.2:
    /// the least-squares slope of power over the last two thirds of the readings (ClsLPSTest.
    /// ComputeStability) must be under 10 mW per hour at an average power up to 1 W, and under 1 %
    /// of the average power per hour above it.
    /// </summary>
    public partial class UcPowerStability : UserControl, INotifyPropertyChanged
    {
        #region Members
        /// <summary>
        /// Average power in watts up to which the fixed drift limit applies.
        /// </summary>
        private const double LowPowerLimit = 1.0;
        /// <summary>
        /// Drift limit in watts per hour at or below LowPowerLimit.
        /// </summary>
        private const double LowPowerDriftLimit = 0.01;
        /// <summary>
        /// Drift limit above LowPowerLimit, as a fraction of the average power per hour.
        /// </summary>
        private const double DriftLimitFraction = 0.01;

        private ClsLPSTest _MainTest;
        private double _Drift;
        private double _DriftLimit;

        #region Implement INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged(object sender, string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #endregion

        public UcPowerStability()
        {
            InitializeComponent();
        }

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
                // The value must not be null, because the handler is attached to it here.
                _MainTest = value;
                _MainTest.PropertyChanged += new PropertyChangedEventHandler(ReadingChanged);
            }
        }

        /// <summary>
        /// Slope of power over the last two thirds of the readings, in watts per hour.
        /// </summary>
        public double Drift
        {
            get { return _Drift; }
            private set
            {
                _Drift = value;
                onPropertyChanged(this, "Drift");
            }
        }

        /// <summary>
        /// The largest drift, in watts per hour, that still counts as stable.
        /// </summary>
        public double DriftLimit
        {
            get { return _DriftLimit; }
            private set
            {
                _DriftLimit = value;
                onPropertyChanged(this, "DriftLimit");
            }
        }

        /// <summary>
        /// True while the power is not yet stable. It is worked out from the readings on every
        /// read, so the test's stop check and the report see the readings up to the timeline
        /// cursor. Too few readings for a slope (NaN) count as not stable.
        /// </summary>
        public bool bNotStable
        {
            get
            {
                double drift;
                double limit;
                return !ComputeDrift(out drift, out limit);
            }
        }
        #endregion

        /// <summary>
        /// Gives the drift and its limit, and returns true when the drift is within the limit.
        /// With no readings both are NaN.
        /// </summary>
        private bool ComputeDrift(out double drift, out double limit)
        {
            drift = double.NaN;
            limit = double.NaN;
            if (MainTest.LPSReadings.Collection.Count == 0)
            {
                return false;
            }

            double firstThird;
            double twoThirds;
            MainTest.ComputeStability(out firstThird, out twoThirds, out drift, ClsLPSTest.Parameter.Watts);
            if (twoThirds > LowPowerLimit)
            {
                limit = DriftLimitFraction * twoThirds;
            }
            else
            {
                limit = LowPowerDriftLimit;
            }
            return Math.Abs(drift) < limit;
        }

        /// <summary>
        /// A new watts reading, or a timeline move, updates the drift shown: red while not stable,
        /// black once stable.
        /// </summary>
        public void ReadingChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "WattsReading")
            {
                double drift;
                double limit;
                bool stable = ComputeDrift(out drift, out limit);
                Drift = drift;
                DriftLimit = limit;

                if (stable)
                {
                    driftTxtBox.Foreground = Brushes.Black;
                }
                else
                {
                    driftTxtBox.Foreground = Brushes.Red;
                }
            }
        }
    }
}
