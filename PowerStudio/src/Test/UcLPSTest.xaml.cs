/*
 * Shows an LPS test in a WPF control: the constructor passes one ClsLPSTest to three child views
 * and plots its LPSReadings as watts over time. The control listens to the test's PropertyChanged
 * events. Changes to the running, time-valid, passed and range flags become a change of its own
 * TestStatusString, so bindings on the status text refresh. A change of TestDateTime rescales the
 * chart to fit the data.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.ComponentModel;
using Microsoft.Research.DynamicDataDisplay;

namespace PowerStudio.Test
{
    /// <summary>
    /// Interaction logic for UcLPSTest.xaml
    /// </summary>
    public partial class UcLPSTest : UserControl, INotifyPropertyChanged
    {
        private ClsLPSTest _MainTest;
        public ClsLPSTest MainTest
        {
            get { return _MainTest; }
            set
            {
                if (_MainTest != value)
                {
                    // Unhook the previous test first so its events stop reaching this control once
                    // it is replaced.
                    if (_MainTest != null)
                    {
                        _MainTest.PropertyChanged -= ReadingChanged;
                    }
                    _MainTest = value;
                    _MainTest.PropertyChanged += new PropertyChangedEventHandler(ReadingChanged);
                }
            }
        }

        public string TestStatusString
        {
            // Running takes priority over the result. Running with RangeChanged gives Restarted,
            // and running without it gives Running. Stopped with a valid test time gives PASSED or
            // FAILED, depending on TestHasPassed. Stopped without a valid time gives N/A.
            get
            {
                if (MainTest.TestIsRunning)
                {
                    if (MainTest.RangeChanged)
                    {
                        return "Restarted";
                    }
                    else
                    {
                        return "Running";
                    }
                }
                else if (MainTest.TestTimeValid)
                {
                    if (MainTest.TestHasPassed)
                    {
                        return "PASSED";
                    }
                    else
                    {
                        return "FAILED";
                    }
                }
                else
                {
                    return "N/A";
                }
            }
        }

        public UcLPSTest(ClsLPSTest test)
        {
            InitializeComponent();
            // Assigned before the chart mapping below, which reads MainTest.
            this.MainTest = test;
            
            lpsVoltageQuality.MainTest = test;
            lpsPowerStability.MainTest = test;
            lpsUncertainty.MainTest = test;

            // Setup Graph Line Data And Scales
            MainTest.LPSReadings.SetXMapping(p => chartLPSTest.timeAxis.ConvertToDouble(p.Time));
            MainTest.LPSReadings.SetYMapping(p => p.Watts);

            // Graph Line and Scale   
            chartLPSTest.plotter.AddLineGraph(
                MainTest.LPSReadings,
                System.Windows.Media.Colors.Blue,
                2,
                "Watts"
            );
        }

        public void ReadingChanged(object sender, PropertyChangedEventArgs e)
        {
            //Fit Graph to View, When a new or LoadAdam test is loaded
            if (e.PropertyName == "TestDateTime")
            {
                chartLPSTest.plotter.FitToView();
            }

            // Each of these four flags feeds TestStatusString, so its change is raised again under
            // that name, with this control as sender.
            if (e.PropertyName == "TestIsRunning")
            {
                onPropertyChanged(this, "TestStatusString");
            }

            if (e.PropertyName == "TestTimeValid")
            {
                onPropertyChanged(this, "TestStatusString");
            }

            if (e.PropertyName == "TestHasPassed")
            {
                onPropertyChanged(this, "TestStatusString");
            }

            if (e.PropertyName == "RangeChanged")
            {
                onPropertyChanged(this, "TestStatusString");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged(object sender, string propertyName)
        {
            // With no handlers attached there is nothing to raise.
            if (PropertyChanged != null)
            {
                PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
