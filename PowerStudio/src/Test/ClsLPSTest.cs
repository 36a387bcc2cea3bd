/*
 * Runs a timed power measurement test on one instrument channel. Each new instrument result
 * becomes a time-stamped point in LPSReadings, and the test stops itself once the minimum time has
 * passed without the stability display flagging instability, or once the maximum time is exceeded.
 * A timeline cursor (TimeLinePosition) picks a point. Readings up to a third of that point's time
 * form the first third, and readings after it up to the cursor form the window that ClsTestResults
 * summarises and the pass checks judge. Most state changes raise notifications for the bound UI,
 * and the class listens to its own notifications to keep TestHasPassed current. Settings and
 * readings are written to XML and read back, with the uncertainty limit and ratio recomputed on
 * load.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PowerLink;
using PowerStudio.Results;
using PowerStudio.UserData;
using PowerStudio.Util;

using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using System.Xml;
using System.Windows.Input;

namespace PowerStudio.Test
{
    public partial class ClsLPSTest : ClsTestBase
    {
        /// <summary>
        /// Selects which reading field AverageValue averages; each member matches the point field
        /// of the same name, and TUR, Ures and Ulim are handled like the rest.
        /// </summary>
        public enum Parameter
        {
          Watts, PF, Volts, Amps, Vcf, Acf, Vthc, Freq, Ures, Ulim, TUR
        }
        /// <summary>
        /// Typed view of the base class's test frame; the constructor creates it as a UcLPSTest, so
        /// the cast holds for this class.
        /// </summary>
        public UcLPSTest TestFrame
        {
            get { return ((UcLPSTest)UcTestFrame); }
        }
        /// <summary>
        /// Typed view of the base results frame, created as a UcLPSResults in the constructor.
        /// </summary>
        public UcLPSResults ResultsFrame
        {
            get { return ((UcLPSResults)UcResultsFrame); }
        }

        public UcTestDetails TestDetails
        {
            get { return ((UcTestDetails)UcTestDetails); }
        }


        /// <summary>
        /// Time-ordered readings of the current run, one point per instrument result, with Time as
        /// the elapsed time since the first result. Points are added on the UI dispatcher and
        /// cleared by StartTest, ResetTest and on reading a Test element.
        /// </summary>
        public ObservableDataSource<LPSTimeSpanPoint> LPSReadings;

        /// <summary>
        /// Set true by StartTest and ResetTest so the next result stamps TestDateTime and starts
        /// elapsed time at zero.
        /// </summary>
        private bool IsFirstResult = true;

 

        /// <summary>
        /// Wall-clock time of the latest result, or start time plus last reading time after a file
        /// load; ElapsedTestTime is measured up to it.
        /// </summary>
        private DateTime _ThisResultTime = new DateTime();
        /// <summary>
        /// Cursor position as a fraction of the reading count, from 0.0 to 1.0; 1.0 points at the
        /// newest reading.
        /// </summary>
        private double _TimeLinePosition = 1.0;
        /// <summary>
        /// Minutes; the MinTestTime setter keeps it within 15 to 180.
        /// </summary>
        private int _MinTestTime = 15;
        private int _MaxTestTime = 180;
        /// <summary>
        /// Watts; PowerOK compares the weighted average against it.
        /// </summary>
        private double _PowerLimit = 1.0;
        private double _NominalVoltage = 230;
        /// <summary>
        /// Percent either side of the nominal voltage.
        /// </summary>
        private double _VoltageTolerance = 1.0;
        private double _NominalFrequency = 50.0;
        /// <summary>
        /// Percent either side of the nominal frequency.
        /// </summary>
        private double _FrequencyTolerance = 1.0;
        /// <summary>
        /// Percent limit for the highest Vthc in the window.
        /// </summary>
        private double _MaximumDistortion = 2.0;
        /// <summary>
        /// Together with the minimum, this sets the band the Vcf readings must stay within.
        /// </summary>
        private double _MaximumCrestFactor = 1.49;
        private double _MinimumCrestFactor = 1.39;
        private string _TestMethod = "Sampling (IEC62301 Ed.2)";

        /// <summary>
        /// Summary of the current window, recomputed by UpdateValues after each new point and each
        /// cursor move.
        /// </summary>
        private ClsTestResults _TestResults;
        
        public ClsTestResults TestResults
        {
            get { return _TestResults; }
        }

        /// <summary>
        /// Passes while the weighted average power of the window is at or below PowerLimit; equal
        /// counts as a pass.
        /// </summary>
        public bool PowerOK
        {
            get
            {
                return (!(TestResults.WattsAverage > PowerLimit));
            }
        }
        /// <summary>
        /// Requires every reading in the window to have a TUR of at least 1, meaning the allowed
        /// uncertainty is no smaller than the instrument uncertainty. An empty window passes, and a
        /// point with zero Ures has TUR 0 and fails.
        /// </summary>
        public bool UncertOK
        {
            
            get
            {
                return !LastTwoThirdsOfReadings.Any(r => r.TUR < 1);

            }
        }

        /// <summary>
        /// Both the lowest and the highest voltage in the window must lie within the band, bounds
        /// inclusive; the defaults of 230 V ±1% give 227.7 V to 232.3 V.
        /// </summary>
        public bool VoltsOK
        {
            get {
                return (!(TestResults.VoltsMin < MinVoltageLimit) && (!(TestResults.VoltsMax > MaxVoltageLimit)));
                }
        }
        /// <summary>
        /// Same check as VoltsOK, applied to frequency; the defaults of 50 Hz ±1% give 49.5 Hz to
        /// 50.5 Hz.
        /// </summary>
        public bool FreqOK
        {
            get
            {
                return (!(TestResults.FreqMin < MinFreqLimit) && (!(TestResults.FreqMax > MaxFreqLimit)));
            }
        }


        public bool IntervalsBad
        {
            get
            {

                // True when IntervalMax from ClsTestResults, which UpdateValues computes as the
                // window's duration divided by its point count, is over one second.
                bool IsBad = TestResults.IntervalMax > TimeSpan.FromSeconds(1);
             
                return IsBad;
            }
        }

        /// <summary>
        /// The lowest and highest Vcf in the window must both lie within MinimumCrestFactor to
        /// MaximumCrestFactor, bounds inclusive.
        /// </summary>
        public bool VcfOK
        {
            get
            {
                return (!(TestResults.VcfMin < MinimumCrestFactor) && (!(TestResults.VcfMax > MaximumCrestFactor)));
            }
        }


        /// <summary>
        /// Only the highest Vthc matters, and a value equal to MaximumDistortion still passes.
        /// </summary>
        public bool VthcOK
        {
            get
            {
                return (!(TestResults.VthcMax > MaximumDistortion));
            }
        }

        /// <summary>
        /// Equals ThisResultTime minus TestDateTime, so it advances only when a result arrives or a
        /// file is loaded, not with the clock.
        /// </summary>
        public TimeSpan ElapsedTestTime
        {
            get { return (ThisResultTime - TestDateTime); }
        }


        public DateTime ThisResultTime
        {
            get { return _ThisResultTime; }
            set
            {
                _ThisResultTime = value;
                // ElapsedTestTime depends on this value, so its change is announced as well.
                onPropertyChanged(this, "ElapsedTestTime");
               
            }
        }

        private bool _RangeChanged = false;
        /// <summary>
        /// Set after a range change restarted the run; StartTest and ResetTest clear it.
        /// </summary>
        public bool RangeChanged
        {
            get { return _RangeChanged; }
            set
            {
                _RangeChanged = value;
                onPropertyChanged(this, "RangeChanged");
            }
        }

        public double ThirdOfTestTime
        {
            // One third of the hours at the cursor point; for example, a cursor at 0.3 h splits
            // the data at 0.1 h. It indexes the collection directly, so it needs at least one
            // reading.
            get { return ((LPSReadings.Collection[PointIndex].Time.TotalHours) / 3.0); }
        }

        /// <summary>
        /// Readings at or before ThirdOfTestTime, including the point at zero elapsed time.
        /// </summary>
        public List<LPSTimeSpanPoint> FirstThirdOfReadings
        {
            get
            {
                return (from x in LPSReadings.Collection
                        where x.Time.TotalHours <= ThirdOfTestTime
                        select x).ToList<LPSTimeSpanPoint>();

            }
        }
        /// <summary>
        /// Readings after ThirdOfTestTime and strictly before PointTime, so the cursor point itself
        /// is outside the window. With a cursor at 0.3 h, the points at 0.1 h and 0.3 h are both
        /// left out.
        /// </summary>
        public List<LPSTimeSpanPoint> LastTwoThirdsOfReadings
        {
            get
            {
                return (from x in LPSReadings.Collection
                        where (x.Time.TotalHours > ThirdOfTestTime) && (x.Time.TotalHours < PointTime)
                        select x).ToList<LPSTimeSpanPoint>();

            }
        }

        public double TimeLinePosition
        {
            get { return _TimeLinePosition; }
            set
            {
                _TimeLinePosition = value;
                // Results must be recomputed before the notifications below, so bound views and
                // the pass flags read the summary for the new window.
                TestResults.UpdateValues();

                onPropertyChanged(this, "TimeLinePosition");
                onPropertyChanged(this, "ThirdOfTestTime");
                onPropertyChanged(this, "FirstThirdOfReadings");
                onPropertyChanged(this, "LastTwoThirdsOfReadings");
                onPropertyChanged(this, "ReadingTime");
                onPropertyChanged(this, "VoltsReading");
                onPropertyChanged(this, "AmpsReading");
                onPropertyChanged(this, "WattsReading");
                onPropertyChanged(this, "WattsUncertainty");
                onPropertyChanged(this, "WattsUncertLimit");
                onPropertyChanged(this, "PFReading");
                onPropertyChanged(this, "FreqReading");
                onPropertyChanged(this, "VcfReading");
                onPropertyChanged(this, "AcfReading");
                onPropertyChanged(this, "VthcReading");
                onPropertyChanged(this, "TestResults");

                // Raising these flag names also triggers ParameterChanged, which recomputes
                // TestHasPassed.
                onPropertyChanged(this, "VoltsOK");
                onPropertyChanged(this, "PowerOK");
                onPropertyChanged(this, "FreqOK");
                onPropertyChanged(this, "IntervalsBad");
                onPropertyChanged(this, "VcfOK");
                onPropertyChanged(this, "VthcOK");
                onPropertyChanged(this, "UncertOK");
            }
        }
        /// <summary>
        /// Maps the fractional cursor to an index by truncating count times position and clamping
        /// to the last element. With 10 readings, 1.0 gives 10, clamped to 9, and 0.55 gives 5.
        /// With no readings it yields -1, so the reading getters below check the count first.
        /// </summary>
        private int PointIndex
        {
            get
            {
                int count = LPSReadings.Collection.Count;
                int PointIndex = ((int)(count * TimeLinePosition));
                if (PointIndex < LPSReadings.Collection.Count)
                {
                    return PointIndex;
                }
                else
                {
                    return (LPSReadings.Collection.Count - 1);
                }
            }
        }

        /// <summary>
        /// Hours at the cursor point and the upper bound of the window; it needs at least one
        /// reading.
        /// </summary>
        public double PointTime
        {
            get { return LPSReadings.Collection[PointIndex].Time.TotalHours; }
        }

        public TimeSpan ReadingTime
        {
            get
            {
                // Before any reading exists this returns zero time, and the getters below likewise
                // return 0.
                if (LPSReadings.Collection.Count > 0)
                {
                    return LPSReadings.Collection[PointIndex].Time;
                }
                else
                {
                    return new TimeSpan();
                }
            }
        }

        public double VoltsReading
        {
            get
            {
                if (LPSReadings.Collection.Count > 0)
                {
                    return LPSReadings.Collection[PointIndex].Volts;
                }
                else
                {
                    return 0;
                }
            }
        }

        public double AmpsReading
        {
            get
            {
                if (LPSReadings.Collection.Count > 0)
                {
                    return LPSReadings.Collection[PointIndex].Amps;
                }
                else
                {
                    return 0;
                }
            }
        }
        
        public double WattsReading
        {
            get
            {
                if (LPSReadings.Collection.Count > 0)
                {
                    return LPSReadings.Collection[PointIndex].Watts;
                }
                else
                {
                    return 0;
                }
            }
        }
        public double WattsUncertainty
        {
            get
            {
                if (LPSReadings.Collection.Count > 0)
                {
                    return LPSReadings.Collection[PointIndex].Ures;
                }
                else
                {
                    return 0;
                }
            }
        }
        public double WattsUncertLimit
        {
            get
            {
                if (LPSReadings.Collection.Count > 0)
                {
                    return LPSReadings.Collection[PointIndex].Ulim;
                }
                else
                {
                    return 0;
                }
            }
        }
        public double FreqReading
        {
            get
            {
                if (LPSReadings.Collection.Count > 0)
                {
                    return LPSReadings.Collection[PointIndex].Freq;
                }
                else
                {
                    return 0;
                }
            }
        }
        public double VcfReading
        {
            get
            {
                if (LPSReadings.Collection.Count > 0)
                {
                    return LPSReadings.Collection[PointIndex].Vcf;
                }
                else
                {
                    return 0;
                }
            }
        }
        public double AcfReading
        {
            get
            {
                if (LPSReadings.Collection.Count > 0)
                {
                    return LPSReadings.Collection[PointIndex].Acf;
                }
                else
                {
                    return 0;
                }
            }
        }
        public double VthcReading
        {
            get
            {
                if (LPSReadings.Collection.Count > 0)
                {
                    return LPSReadings.Collection[PointIndex].Vthc;
                }
                else
                {
                    return 0;
                }
            }
        }
        public double PFReading
        {
            get
            {
                if (LPSReadings.Collection.Count > 0)
                {
                    return LPSReadings.Collection[PointIndex].PF;
                }
                else
                {
                    return 0;
                }
            }
        }
        public bool TestTimeValid
        {
            get {
                  // Lower bound inclusive, upper bound exclusive, both in minutes of
                  // ElapsedTestTime.
                  return ((ElapsedTestTime.TotalMinutes >= MinTestTime) && 
                          (ElapsedTestTime.TotalMinutes < MaxTestTime));
                }
        }
     

        /// <summary>
        /// Creates the data source before the UI controls and the results object, which all receive
        /// this instance. It then subscribes to its own property changes so the pass flag follows
        /// the checks.
        /// </summary>
        public ClsLPSTest()
        {

            
            _TypeOfTest = TestType.LPS;

            LPSReadings = new ObservableDataSource<LPSTimeSpanPoint>();
            UcTestFrame = new UcLPSTest(this);
            UcResultsFrame = new UcLPSResults(this);
            UcTestDetails = new UcTestDetails(this);
            _TestResults = new ClsTestResults(this);
            

            PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ParameterChanged);

        }

        #region ---testing functions---
        /// <summary>
        /// Listens to this object's own notifications. A TestDateTime change re-raises
        /// ElapsedTestTime, which depends on it. Any pass-flag notification re-evaluates all seven
        /// checks, so TestHasPassed is true only when every OK check holds and IntervalsBad is
        /// false.
        /// </summary>
        public void ParameterChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "TestDateTime")
            {
                onPropertyChanged(this, "ElapsedTestTime");
                
            }
            if ((e.PropertyName == "FreqOK") || (e.PropertyName == "VoltsOK") || 
                (e.PropertyName == "PowerOK") || (e.PropertyName == "VcfOK") || 
                (e.PropertyName == "VthcOK") || (e.PropertyName == "UncertOK") ||
                (e.PropertyName == "IntervalsBad"))
            {
                    
                if (FreqOK && VoltsOK && PowerOK && VcfOK && VthcOK && UncertOK && !IntervalsBad)
                {
                    TestHasPassed = true;
                }
                else
                {
                    TestHasPassed = false;
                }

            }

           
        }
        /// <summary>
        /// While a run is in progress, a current range change on the instrument restarts data
        /// collection, but only once at least a third of the minimum time has passed. MinTestTime/3
        /// is integer division, so 15 gives 5 minutes and 20 gives 6.
        /// </summary>
        protected override void AmpsRangeChanged(object sender, EventArgs e)
        {
            if (TestIsRunning)
            {
                
                if (ElapsedTestTime.TotalMinutes >= (MinTestTime/3))
                {
                    // ResetTest clears RangeChanged, so setting the flag must come after it.
                    ResetTest();
                    RangeChanged = true;
                }
                
            }
        }

        
        /// <summary>
        /// Handles each instrument result while running. It stamps the time, reads eight
        /// measurements and the watts uncertainty from TestChannel, derives Ulim and TUR, and
        /// appends a point stamped with elapsed time. It then refreshes the summary, checks for the
        /// end of the test and notifies the UI.
        /// </summary>
        protected override void NewResultsAvailable(object sender, EventArgs e)
        {
            if (TestIsRunning)
            {
                // save current reading time
                ThisResultTime = DateTime.Now;
                if (IsFirstResult)
                {
                    // The first result defines the test start, so its point is stamped at zero
                    // elapsed time.
                    TestDateTime = ThisResultTime;
                    IsFirstResult = false;
                }
               
                double WattsReading = Instrument.GetStdResult(MeasurementType.Watts, TestChannel, ResType.Normal);
                double PFReading = Instrument.GetStdResult(MeasurementType.PF, TestChannel, ResType.Normal);
                double AmpsReading = Instrument.GetStdResult(MeasurementType.Arms, TestChannel, ResType.Normal);
                double FreqReading = Instrument.GetStdResult(MeasurementType.Freq, TestChannel, ResType.Normal);
                double AcfReading = Instrument.GetStdResult(MeasurementType.Acf, TestChannel, ResType.Normal);
                double VoltsReading = Instrument.GetStdResult(MeasurementType.Vrms, TestChannel, ResType.Normal);
                double VcfReading = Instrument.GetStdResult(MeasurementType.Vcf, TestChannel, ResType.Normal);
                double VthcReading = Instrument.GetStdResult(MeasurementType.Vthd, TestChannel, ResType.Normal);

                
                // Instrument uncertainty of the watts reading; compared against the limit from
                // CalcUncertaintyLimit to give TUR.
                double Ures = Instrument.GetStdUncertainty(MeasurementType.Watts, TestChannel, ResType.Normal);
                double Ulim = CalcUncertaintyLimit(WattsReading, AcfReading, PFReading);
                double Tur = CalcTestUncertRatio(Ulim, Ures);
                
                // Point time is the elapsed time at this result, not wall-clock time.
                LPSTimeSpanPoint newPoint = new LPSTimeSpanPoint(ElapsedTestTime, WattsReading,
                    PFReading, VoltsReading, AmpsReading, VcfReading, AcfReading, 
                     VthcReading, FreqReading, Ures, Ulim, Tur);

                // The data source and summary feed bound controls, so they are changed on the test
                // frame's dispatcher thread. Invoke waits for completion, so the checks below see
                // the new point.
                TestFrame.Dispatcher.Invoke(new Action(() =>
                {
                    LPSReadings.Collection.Add(newPoint);
                    TestResults.UpdateValues();
                }));

                // Stops once the minimum time has passed and the stability display on the test
                // frame does not flag instability, or in any case after MaxTestTime. For example,
                // it stops at 16 minutes with a stable reading, or past 180 minutes.
                if (((ElapsedTestTime.TotalMinutes >= MinTestTime) && (!TestFrame.lpsPowerStability.bNotStable))
                    || (ElapsedTestTime.TotalMinutes > MaxTestTime))
                {
                    
                    // Stopping goes through the main window; the pass flag is then set from the
                    // same seven checks ParameterChanged uses.
                    ClsSettingData.MainWnd.Stop();
                if (FreqOK && VoltsOK && PowerOK && VcfOK && VthcOK && UncertOK && !IntervalsBad)
                    {
                        TestHasPassed = true;
                    }
                    else
                    {
                        TestHasPassed = false;
                    }
                }


                // These getters read the cursor point, which is the newest reading only when
                // TimeLinePosition is 1.0.
                onPropertyChanged(this, "ReadingTime");
                onPropertyChanged(this, "VoltsReading");
                onPropertyChanged(this, "AmpsReading");
                onPropertyChanged(this, "WattsReading");
                onPropertyChanged(this, "WattsUncertainty");
                onPropertyChanged(this, "WattsUncertLimit");
                onPropertyChanged(this, "PFReading");
                onPropertyChanged(this, "VcfReading");
                onPropertyChanged(this, "AcfReading");
                onPropertyChanged(this, "FreqReading");
                onPropertyChanged(this, "VthcReading");
                onPropertyChanged(this, "TestResults");

                onPropertyChanged(this, "VoltsOK");
                onPropertyChanged(this, "PowerOK");
                onPropertyChanged(this, "FreqOK");
                onPropertyChanged(this, "IntervalsBad");
                onPropertyChanged(this, "VcfOK");
                onPropertyChanged(this, "VthcOK");
                onPropertyChanged(this, "UncertOK");



            }
        }

        /// <summary>
        /// Returns the time-weighted average watts of the first third and of the window, and the
        /// least-squares slope of watts against hours over the window, in watts per hour.
        /// </summary>
        public void ComputeStability(out double FirstThird, out double TwoThirds, out double Stability,Parameter param = Parameter.Watts )
        {
            FirstThird = AverageValue(Parameter.Watts, true);
            TwoThirds = AverageValue(Parameter.Watts, false);
            Stability = CalcSlope(this.LastTwoThirdsOfReadings);
        }

        /// <summary>
        /// Calculate average value of selected parameter
        /// </summary>
        /// <param name="Param">Parameter to average</param>
        /// <param name="bFirstThird">first third only?</param>
        /// <returns></returns>
        public double AverageValue(Parameter Param, bool bFirstThird = false)
        {
            List<LPSTimeSpanPoint> points;
            // Offset is the time the first point's weight is measured from: zero for the first
            // third, or the last first-third point for the window, which is the same start
            // ClsTestResults uses.
            TimeSpan Offset = new TimeSpan();
            if (bFirstThird)
            {
                points = FirstThirdOfReadings;
            }
            else
            {
                points = LastTwoThirdsOfReadings;
                if (FirstThirdOfReadings.Count > 0)
                {
                    Offset = FirstThirdOfReadings.Last().Time;
                }
            }
            // An empty selection returns 0 instead of dividing.
            if (points.Count == 0)
            {
                return (0.0);
            }
            // Averaging span. For example, an offset of 0.1 h with points at 0.2 h (10 W) and 0.3
            // h (12 W) gives (0.1×10 + 0.1×12)/0.2 = 11 W.
            double TotalHours = points.Last().Time.TotalHours - Offset.TotalHours;
            
            double Avg = 0.0;
            foreach (LPSTimeSpanPoint p in points)
            {
                TimeSpan HourSpan = (p.Time - Offset);
                double value = 0;
                switch(Param)
                {
                    case Parameter.Watts:
                    value= p.Watts; 
                    break;
                    case Parameter.PF:
                     value= p.PF; 
                    break;
                    case Parameter.Volts:
                     value= p.Volts; 
                    break;
                    case Parameter.Amps:
                     value= p.Amps; 
                    break;
                    case Parameter.Vcf:
                     value= p.Vcf; 
                    break;
                    case Parameter.Acf:
                     value= p.Acf; 
                    break;
                    case Parameter.Vthc:
                     value= p.Vthc; 
                    break;
                    case Parameter.Freq:
                     value= p.Freq; 
                    break;
                    case Parameter.Ures:
                     value= p.Ures; 
                    break;
                    case Parameter.Ulim:
                     value= p.Ulim; 
                    break;
                    case Parameter.TUR:
                     value= p.TUR; 
                    break;
                   
                    default:
                     value= 0.0;
                     break;
                }
                // Each value is weighted by the hours since the previous point, so it counts as
                // holding over the interval that ends at its own time.
                Avg += (HourSpan.TotalHours * value);
                Offset = p.Time;
            }
            return (Avg / TotalHours);

        }

        /// <summary>
        /// Ordinary least-squares slope, (mean of x·y − mean x · mean y)/(mean of x² − (mean x)²),
        /// with x in hours and y in watts. With no points, or with all points at one time, the
        /// divisor is zero and the result is not a finite number.
        /// </summary>
        private double CalcSlope(List<LPSTimeSpanPoint> points)
        {
            double xysum = 0;
            double xxsum = 0;
            double xsum = 0;
            double ysum = 0;
            foreach (LPSTimeSpanPoint p in points)
            {
                xysum += p.Time.TotalHours * p.Watts;
                xxsum += p.Time.TotalHours * p.Time.TotalHours;
                xsum += p.Time.TotalHours;
                ysum += p.Watts;
            }
            double meanXY = xysum / points.Count;
            double meanXX = xxsum / points.Count;
            double meanX = xsum / points.Count;
            double meanY = ysum / points.Count;

            return ((meanXY - (meanX * meanY)) / (meanXX - (meanX * meanX)));
        }

        /// <summary>
        /// Allowed uncertainty for a watts reading: 2% of the reading, raised by 0.08 of that 2%
        /// for each unit the crest factor acf/pf exceeds 10, and never below 0.02 W for readings
        /// under 1 W. For example, acf 6 and pf 0.4 give a crest factor of 15, so a 5 W reading
        /// gets 0.02×1.4×5 W = 0.14 W. At a crest factor of 3, a 0.5 W reading gets 0.02 W and a 50
        /// W reading gets 1 W.
        /// </summary>
        private double CalcUncertaintyLimit(double watts, double acf, double pf)
        {
            double CrestFactor = acf / pf;
            double MinUncert = 0.02; // minimum uncertainty = 20mW (for 2 sigma)
            double UncertInWatts = 0.0;
            if (CrestFactor > 10)
            {
                double LUC = (0.02 * (1 + 0.08 * (CrestFactor-10.0))) * watts;
                if (watts < 1)
                {
                    if (LUC > MinUncert)
                    {
                        UncertInWatts = LUC;
                    }
                    else
                    {
                        UncertInWatts = MinUncert;
                    }
                }
                else
                {
                    UncertInWatts = LUC;
                }
                
            }
            else
            {
                // At or below crest factor 10, readings under 1 W get the flat 0.02 W whatever
                // their size.
                if (watts < 1)
                {
                    UncertInWatts = MinUncert;
                }
                else
                {
                    UncertInWatts = (0.02 * watts); // 2%
                }
            }
            return (UncertInWatts);
        }

        /// <summary>
        /// Ratio of allowed to instrument uncertainty; for example, 0.1 W over 0.04 W gives 2.5.
        /// Zero instrument uncertainty yields 0, which UncertOK treats as below 1.
        /// </summary>
        private double CalcTestUncertRatio(double ulim, double ures)
        {
            if (ures != 0)
            {
                return (ulim / ures);
            }
            else
            {
                return (0.0);
            }
 
        }
        #endregion

        #region --- test parameters ----
        public string ReportNumber
        {
            // Start time formatted as yyMMdd-hhmmss, where hh is the 12-hour clock.
            get { return (TestDateTime.ToString("yyMMdd-hhmmss")); }
        }

        public int MinTestTime
        {
            get { return _MinTestTime; }
            // Clamps to 15 to 180 minutes; for example, 10 becomes 15 and 200 becomes 180.
            set
            {
                if (value < 15)
                {
                    _MinTestTime = 15;
                }
                else if (value > 180)
                {
                    _MinTestTime = 180;
                }
                else
                {
                    _MinTestTime = value;
                }
                onPropertyChanged(this, "MinTestTime");
            }
        }

        /// <summary>
        /// Fixed at 180 minutes, with no setter.
        /// </summary>
        public int MaxTestTime
        {
            get { return _MaxTestTime; }
        }

        public double PowerLimit 
        {
            get { return _PowerLimit; }
            set
            {
                _PowerLimit = value;
                onPropertyChanged(this, "PowerLimit");
                onPropertyChanged(this, "PowerLimitText");
                onPropertyChanged(this, "PowerOK");
                
            }
        }
        public string PowerLimitText
        {
            // Shows up to three decimals; 1 shows as 1.0W and 0.25 as 0.25W.
            get { return (PowerLimit.ToString("0.0##") + "W"); }
        }

        public double NominalVoltage
        {
            get { return _NominalVoltage; }
            // The voltage limits, the label and VoltsOK all derive from this value, so each change
            // is announced.
            set
            {
                _NominalVoltage = value;
                onPropertyChanged(this, "NominalVoltage");
                onPropertyChanged(this, "VoltageText");
                onPropertyChanged(this, "MinVoltageLimit");
                onPropertyChanged(this, "MaxVoltageLimit");
                onPropertyChanged(this, "VoltsOK");
            }
        }
        public double MinVoltageLimit
        {
            // Tolerance is in percent, so 230 V at 1% gives 227.7 V here and 232.3 V for the
            // maximum.
            get { return (1-(VoltageTolerance/100.0)) * NominalVoltage; }
        }
        public double MaxVoltageLimit
        {
            get { return (1 + (VoltageTolerance / 100.0)) * NominalVoltage; }
        }
        public double VoltageTolerance
        {
            get { return _VoltageTolerance; }
            set
            {
                _VoltageTolerance = value;
                onPropertyChanged(this, "VoltageTolerance");
                onPropertyChanged(this, "MinVoltageLimit");
                onPropertyChanged(this, "MaxVoltageLimit");
                onPropertyChanged(this, "VoltageText");
                onPropertyChanged(this, "VoltsOK");
            }
        }

        public string VoltageText
        {
            get
            {
                // For example, 230V ±1%. Both parts are rounded to whole numbers, so fractional
                // tolerances are rounded in the label.
                string text = NominalVoltage.ToString("0") + "V ±";
                text += VoltageTolerance.ToString("0") + "%";
                return (text);
            }
        }

        public double NominalFrequency
        {
            get { return _NominalFrequency; }
            // The frequency limits, the label and FreqOK all derive from this value, so each
            // change is announced.
            set
            {
                _NominalFrequency = value;
                onPropertyChanged(this, "NominalFrequency");
                onPropertyChanged(this, "FrequencyText");
                onPropertyChanged(this, "MinFreqLimit");
                onPropertyChanged(this, "MaxFreqLimit");
                onPropertyChanged(this, "FreqOK");
            }
        }
        public double FrequencyTolerance
        {
            get { return _FrequencyTolerance; }
            set
            {
                _FrequencyTolerance = value;
                onPropertyChanged(this, "FrequencyTolerance");
                onPropertyChanged(this, "FrequencyText");
                onPropertyChanged(this, "MinFreqLimit");
                onPropertyChanged(this, "MaxFreqLimit");
                onPropertyChanged(this, "FreqOK");
            }
        }
        public double MinFreqLimit
        {
            get { return (1 - (FrequencyTolerance / 100.0)) * NominalFrequency; }
        }
        public double MaxFreqLimit
        {
            get { return (1 + (FrequencyTolerance / 100.0)) * NominalFrequency; }
        }
        public string FrequencyText
        {
            get
            {
                // For example, 50Hz ±1% with the defaults.
                string text = NominalFrequency.ToString("0") + "Hz ±";
                text += FrequencyTolerance.ToString("0") + "%";
                return (text);
            }
        }
   
        public double MaximumDistortion
        {
            get { return _MaximumDistortion; }
            set
            {
                _MaximumDistortion = value;
                onPropertyChanged(this, "MaximumDistortion");
                onPropertyChanged(this, "DistortionText");
                onPropertyChanged(this, "VthcOK");
            }
        }
        public string DistortionText
        {
            // For example, < 2% THC with the default limit.
            get { return ("< " + MaximumDistortion.ToString("0") + "% THC"); }
        }

      

        public double MaximumCrestFactor
        {
            get { return _MaximumCrestFactor; }
            set
            {
                _MaximumCrestFactor = value;
                onPropertyChanged(this, "MaximumCrestFactor");
                onPropertyChanged(this, "CrestFactorText");
                onPropertyChanged(this, "VcfOK");
            }
        }

        public double MinimumCrestFactor
        {
            get { return _MinimumCrestFactor; }
            set
            {
                _MinimumCrestFactor = value;
                onPropertyChanged(this, "MinimumCrestFactor");
                onPropertyChanged(this, "CrestFactorText");
                onPropertyChanged(this, "VcfOK");
            }
        }
        public string CrestFactorText
        {
            get
            {
                // Built from both crest factor bounds to two decimals, so either setter announces
                // this text.
                string text = MinimumCrestFactor.ToString("0.00") + " < ";
                
                text += " Vcf < " + MaximumCrestFactor.ToString("0.00");

                return (text);
            }
        }

        public string TestMethod
        {
            get { return _TestMethod; }
            set
            {
                _TestMethod = value;
                onPropertyChanged(this, "TestMethod");
            }
        }
        #endregion

        /// <summary>
        /// Begins a run: the next result becomes the start time, the pass flag starts true and old
        /// readings are dropped.
        /// </summary>
        public override void StartTest()
        {
            TestIsRunning = true;
            IsFirstResult = true;
            TestHasPassed = true;
            RangeChanged = false;
            LPSReadings.Collection.Clear();
         

        }
        public override void StopTest()
        {
            // Only a running test is written out. The wait cursor covers WriteTestResults, and the
            // arrow cursor is restored in either case.
            if (TestIsRunning == true)
            {
                TestIsRunning = false;
                Mouse.OverrideCursor = Cursors.Wait;
                // store result
                WriteTestResults();
            }
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        /// <summary>
        /// Same reset as StartTest without touching TestIsRunning, so a running test keeps
        /// collecting from a fresh start.
        /// </summary>
        public override void ResetTest()
        {
            IsFirstResult = true;
            TestHasPassed = true;
            RangeChanged = false;
            LPSReadings.Collection.Clear();
        }

        #region --- test data file handling
        /// <summary>
        /// Writes the settings as attributes on the element the base class has open, then one
        /// Result element per reading inside Results. Numbers use ToString with the current
        /// culture, and Ulim and TUR are written but recomputed on reading.
        /// </summary>
        protected override void WriteTestSpecificResults(XmlWriter writer)
        {
            writer.WriteAttributeString("TestType", TestTypeName);
            writer.WriteAttributeString("TestVersion", "1.00");
            writer.WriteAttributeString("PowerLimit", PowerLimit.ToString());
            writer.WriteAttributeString("NominalFreq", NominalFrequency.ToString());
            writer.WriteAttributeString("NominalVolts", NominalVoltage.ToString());
            writer.WriteAttributeString("MinTestTime", MinTestTime.ToString());
          

            writer.WriteStartElement("Results");

            foreach (LPSTimeSpanPoint pnt in LPSReadings.Collection)
            {
                writer.WriteStartElement("Result");

                writer.WriteAttributeString("Time", pnt.Time.ToString());
                writer.WriteAttributeString("Watts", pnt.Watts.ToString());
                writer.WriteAttributeString("Volts", pnt.Volts.ToString());
                writer.WriteAttributeString("Amps", pnt.Amps.ToString());
                writer.WriteAttributeString("PF", pnt.PF.ToString());
                writer.WriteAttributeString("Vcf", pnt.Vcf.ToString());
                writer.WriteAttributeString("Acf", pnt.Acf.ToString());
                writer.WriteAttributeString("Vthc", pnt.Vthc.ToString());
                writer.WriteAttributeString("Freq", pnt.Freq.ToString());
                writer.WriteAttributeString("Ures", pnt.Ures.ToString());
                writer.WriteAttributeString("Ulim", pnt.Ulim.ToString());
                writer.WriteAttributeString("TUR", pnt.TUR.ToString());

                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Called after a file is read. It makes ElapsedTestTime equal the last reading's time,
        /// then moves the cursor to the end, which recomputes the summary and pass flags.
        /// </summary>
        protected override void ReaderFinished()
        {
            ThisResultTime = TestDateTime + LPSReadings.Collection.LastOrDefault().Time;

            TimeLinePosition = 1.0;
        }
        protected override void ReadTestSpecificResults(XmlReader reader)
        {
            // Handles one element at a time: a Test element restores settings and empties the
            // readings, and each Result element appends a point. Missing numeric attributes
            // convert to 0, an unparsable Time leaves zero, and MinTestTime goes through the
            // clamping setter.
            switch (reader.Name)
            {
                case "Result":
                {
                    var point = new LPSTimeSpanPoint();

                    TimeSpan time;
                    if(TimeSpan.TryParse(reader.GetAttribute("Time"), out time))
                        point.Time = time;
                    point.Watts = Convert.ToDouble(reader.GetAttribute("Watts"));
                    point.Volts = Convert.ToDouble(reader.GetAttribute("Volts"));
                    point.Amps = Convert.ToDouble(reader.GetAttribute("Amps"));
                    point.PF = Convert.ToDouble(reader.GetAttribute("PF"));
                    point.Vcf = Convert.ToDouble(reader.GetAttribute("Vcf"));
                    point.Acf = Convert.ToDouble(reader.GetAttribute("Acf"));
                    point.Vthc = Convert.ToDouble(reader.GetAttribute("Vthc"));
                    point.Freq = Convert.ToDouble(reader.GetAttribute("Freq"));
                    point.Ures = Convert.ToDouble(reader.GetAttribute("Ures"));
                    // Ulim and TUR are recomputed from the stored readings with the current
                    // formulas.
                    point.Ulim = CalcUncertaintyLimit(point.Watts, point.Acf, point.PF);
                    point.TUR = CalcTestUncertRatio(point.Ulim, point.Ures);

                    LPSReadings.Collection.Add(point);
                    break;
                }
                case "Test":
                    string testType = reader.GetAttribute("TestType");
                    double TestVersion = Convert.ToDouble(reader.GetAttribute("TestVersion"));
                    PowerLimit = Convert.ToDouble(reader.GetAttribute("PowerLimit"));
                    NominalFrequency = Convert.ToDouble(reader.GetAttribute("NominalFreq"));
                    NominalVoltage = Convert.ToDouble(reader.GetAttribute("NominalVolts"));
                    MinTestTime = Convert.ToInt32(reader.GetAttribute("MinTestTime"));
                    

                    
                    // Clears the readings so the Result elements that follow build a fresh list.
                    LPSReadings.Collection.Clear();
                    break;
                
            }
        }
        #endregion


    }
}
