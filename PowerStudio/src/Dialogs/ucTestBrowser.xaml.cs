/*
 * Wraps a Reports.Test for the test browser. Its date and time serve as the item name, and a
 * tooltip is built from the product description and the test officer.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using PowerStudio.Reports;

namespace PowerStudio.Dialogs
{
    public class ClsTestResult
    {
        private string _TestResultName = "";

        public long TestId { get; private set; }
        
        /// <summary>
        /// Not cached: each read calls ClsReportsDatabase with TestId, and so does each ToolTip
        /// read.
        /// </summary>
        public string ProductName
        {
            get
            {
                return ClsReportsDatabase.ProductDescription(TestId);
            }
        }
        
        public string TestOfficer 
        { 
            get
            {
                return ClsReportsDatabase.TestOfficer(TestId);
            }
        }

        public string TestResultName
        {
            get
            {
                return _TestResultName;
            }
            set
            {
                _TestResultName = value;
                onPropertyChanged(this, "TestResultName");
            }
        }

        /// <summary>
        /// Produces "&lt;product&gt;, &lt;officer&gt;", calling both lookups afresh on every read.
        /// </summary>
        public string ToolTip
        {
            get
            {
                var sb = new StringBuilder();
                sb.Append(ProductName + ", ");
                sb.Append(TestOfficer);
                return sb.ToString();
            }
        }

        public ClsTestResult(Reports.Test test)
        {
            // DateTime.ToString() uses the current culture's format. This runs before any handler
            // can be attached, so the notification it raises is not observed.
            TestResultName = test.DateTime.ToString();
            TestId = test.Id;
        }

        #region Property change notification

        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged(object sender, string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
