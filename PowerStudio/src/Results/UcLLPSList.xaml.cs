/*
 * Summarises the results of an LPS test. It keeps the test and embeds a UcLPSTest built from the
 * same test in row 1 of the lpsPowerReadings grid. Selecting the results summary tab sets the
 * test's timeline position to 1.0.
 */
using System.Windows;
using System.Windows.Controls;
using PowerStudio.Test;
using PowerLink;
using System.Windows.Threading;

namespace PowerStudio.Results
{
    /// <summary>
    /// Interaction logic for UcLPSResults.xaml
    /// </summary>
    public partial class UcLPSResults : UserControl
    {
        private ClsLPSTest _MainTest;

        public ClsLPSTest MainTest
        {
            get { return _MainTest; }
            set { _MainTest = value; }
        }

        /// <summary>
        /// Panel style summary of LPS test results
        /// </summary>
        /// <param name="test">test instance as ClsLPSTest</param>
        public UcLPSResults(ClsLPSTest test)
            : base()
        {
            InitializeComponent();

            MainTest = test;

            UcLPSTest confTabCntrl = new PowerStudio.Test.UcLPSTest(test);
            // The row is set as an attached property before the child is added, so the grid places
            // it as soon as it joins the children.
            Grid.SetRow(confTabCntrl, 1);
            lpsPowerReadings.Children.Add(confTabCntrl);

        }

        private void ResultsSummaryTabItem_Selected(object sender, RoutedEventArgs e)
        {
            // Does nothing when the control was built with a null test.
            if (_MainTest != null)
                _MainTest.TimeLinePosition = 1.0;
        }
    }
}
