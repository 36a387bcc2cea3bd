using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Entity;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Xml;

using PowerLink;
using PowerStudio.Error;
using PowerStudio.Logger;
using PowerStudio.Reports;
using PowerStudio.UserData;

namespace PowerStudio.Test
{
    /// <summary>
    /// Base of the program's tests (ClsLPSTest is the one there is): the run state, the instrument
    /// channel under test, the test details, the views that show the test, and its storage as a row
    /// of the reports database's Tests table plus an XML results file named by the row's
    /// ResultsGuid.
    /// </summary>
    public abstract class ClsTestBase : INotifyPropertyChanged
    {
        public enum TestType
        {
            NONE, LPS
        }

        #region --- members
        protected TestType _TypeOfTest = TestType.NONE;

        /// <summary>
        /// The Tests row this test was read from; 0 for a live test, which is stored as a new row.
        /// </summary>
        private long _TestId = 0;

        private bool _IsLiveTest = true;
        private bool _TestIsRunning = false;
        private bool _TestHasPassed = false;
        private DateTime _TestDateTime = DateTime.Now;
        private ClsInstLink _Instrument;
        private InstChNum _TestChannel = InstChNum.Ch1;

        private Contact _Laboratory;
        private Contact _Customer;
        private Product _Product;
        private string _TestOfficer = "";
        private string _TestNotes = "";
        private string _TestSoftwareVer = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        private double _NominalTemperature = 23;
        private double _TemperatureTolerance = 3;
        private double _MaximumHumidity = 70;
        #endregion

        #region --- test type
        public string TestTypeName
        {
            get { return _TypeOfTest.ToString(); }
        }

        /// <summary>
        /// Reads a type stored by TestTypeName; an unknown name gives NONE.
        /// </summary>
        public static TestType TestTypeFromString(string name)
        {
            TestType type;
            if (Enum.TryParse(name, out type))
            {
                return type;
            }
            return TestType.NONE;
        }
        #endregion

        #region --- run state
        /// <summary>
        /// True for the test run on the Test tab, false for a stored test opened on the Results
        /// tab.
        /// </summary>
        public bool IsLiveTest
        {
            get { return _IsLiveTest; }
            set
            {
                _IsLiveTest = value;
                onPropertyChanged(this, "IsLiveTest");
            }
        }

        /// <summary>
        /// While a test runs, AmpsRangeChanged and NewResultsAvailable handle the instrument's
        /// AmpsRangeChangedEvent and NewDataAvailableEvent.
        /// </summary>
        public bool TestIsRunning
        {
            get { return _TestIsRunning; }
            set
            {
                if (_TestIsRunning != value)
                {
                    _TestIsRunning = value;
                    ListenToInstrument(value);
                }
                onPropertyChanged(this, "TestIsRunning");
            }
        }

        public bool TestHasPassed
        {
            get { return _TestHasPassed; }
            set
            {
                _TestHasPassed = value;
                onPropertyChanged(this, "TestHasPassed");
            }
        }

        /// <summary>
        /// When the test started.
        /// </summary>
        public DateTime TestDateTime
        {
            get { return _TestDateTime; }
            set
            {
                _TestDateTime = value;
                onPropertyChanged(this, "TestDateTime");
            }
        }

        public abstract void StartTest();
        public abstract void StopTest();
        public abstract void ResetTest();

        protected abstract void AmpsRangeChanged(object sender, EventArgs e);
        protected abstract void NewResultsAvailable(object sender, EventArgs e);

        private void ListenToInstrument(bool listen)
        {
            if (_Instrument == null)
            {
                return;
            }
            if (listen)
            {
                _Instrument.AmpsRangeChangedEvent += AmpsRangeChanged;
                _Instrument.NewDataAvailableEvent += NewResultsAvailable;
            }
            else
            {
                _Instrument.AmpsRangeChangedEvent -= AmpsRangeChanged;
                _Instrument.NewDataAvailableEvent -= NewResultsAvailable;
            }
        }
        #endregion

        #region --- instrument
        /// <summary>
        /// The connected instruments that can run the test: those with a PowerLink link.
        /// </summary>
        public ICollection<ClsInstrument> TestInstruments
        {
            get { return ClsSettingData.Instruments.Where(x => x.PMConnection.PMxxxx != null).ToList(); }
        }

        /// <summary>
        /// The link of the instrument under test. Changing it during a run moves the handlers to
        /// the new link.
        /// </summary>
        public ClsInstLink Instrument
        {
            get { return _Instrument; }
            set
            {
                if (TestIsRunning)
                {
                    ListenToInstrument(false);
                }
                _Instrument = value;
                if (TestIsRunning)
                {
                    ListenToInstrument(true);
                }
                onPropertyChanged(this, "Instrument");
            }
        }

        public InstChNum TestChannel
        {
            get { return _TestChannel; }
            set
            {
                _TestChannel = value;
                onPropertyChanged(this, "TestChannel");
            }
        }
        #endregion

        #region --- details
        public Contact Laboratory
        {
            get { return _Laboratory; }
            set
            {
                _Laboratory = value;
                onPropertyChanged(this, "Laboratory");
            }
        }

        public Contact Customer
        {
            get { return _Customer; }
            set
            {
                _Customer = value;
                onPropertyChanged(this, "Customer");
            }
        }

        public Product Product
        {
            get { return _Product; }
            set
            {
                _Product = value;
                onPropertyChanged(this, "Product");
            }
        }

        public string TestOfficer
        {
            get { return _TestOfficer; }
            set
            {
                _TestOfficer = value;
                onPropertyChanged(this, "TestOfficer");
            }
        }

        public string TestNotes
        {
            get { return _TestNotes; }
            set
            {
                _TestNotes = value;
                onPropertyChanged(this, "TestNotes");
            }
        }

        /// <summary>
        /// This program's version for a live test, the stored one for a test read back.
        /// </summary>
        public string TestSoftwareVer
        {
            get { return _TestSoftwareVer; }
            set
            {
                _TestSoftwareVer = value;
                onPropertyChanged(this, "TestSoftwareVer");
            }
        }

        /// <summary>
        /// In degrees Celsius.
        /// </summary>
        public double NominalTemperature
        {
            get { return _NominalTemperature; }
            set
            {
                _NominalTemperature = value;
                onPropertyChanged(this, "NominalTemperature");
                onPropertyChanged(this, "TemperatureText");
            }
        }

        public double TemperatureTolerance
        {
            get { return _TemperatureTolerance; }
            set
            {
                _TemperatureTolerance = value;
                onPropertyChanged(this, "TemperatureTolerance");
                onPropertyChanged(this, "TemperatureText");
            }
        }

        /// <summary>
        /// Relative humidity in percent.
        /// </summary>
        public double MaximumHumidity
        {
            get { return _MaximumHumidity; }
            set
            {
                _MaximumHumidity = value;
                onPropertyChanged(this, "MaximumHumidity");
                onPropertyChanged(this, "HumidityText");
            }
        }

        public string TemperatureText
        {
            get { return (NominalTemperature.ToString("0") + "°C ±" + TemperatureTolerance.ToString("0") + "°C"); }
        }

        public string HumidityText
        {
            get { return ("< " + MaximumHumidity.ToString("0") + "% RH"); }
        }
        #endregion

        #region --- views
        public UserControl UcTestFrame { get; protected set; }
        public UserControl UcResultsFrame { get; protected set; }
        public UserControl UcTestDetails { get; protected set; }
        #endregion

        #region --- test data file handling
        /// <summary>
        /// A live test is stored as a new Tests row with a new results file; a test read back
        /// updates its row and overwrites its file. The file is written before the row is saved,
        /// so no row is left without its file.
        /// </summary>
        public void WriteTestResults()
        {
            try
            {
                using (PMReportsContainer dbContext = new PMReportsContainer())
                {
                    Reports.Test test = IsLiveTest ? null : dbContext.Tests.Find(_TestId);
                    if (test == null)
                    {
                        test = new Reports.Test();
                        test.ResultsGuid = Guid.NewGuid();
                        dbContext.Tests.Add(test);
                    }
                    test.DateTime = TestDateTime;
                    test.TestType = TestTypeName;
                    // Ids only: setting the navigation would add the product again from this
                    // context.
                    test.ProductId = (Product != null) ? Product.Id : 0;
                    test.LaboratoryId = (Laboratory != null) ? Laboratory.Id : 0;
                    test.CustomerId = (Customer != null) ? Customer.Id : 0;
                    test.TestOfficer = TestOfficer;
                    test.Temp = NominalTemperature;
                    test.TempDev = TemperatureTolerance;
                    test.TempUnits = "°C";
                    test.Humid = MaximumHumidity;
                    test.Notes = TestNotes;
                    test.SWVer = TestSoftwareVer;

                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Indent = true;
                    using (XmlWriter writer = XmlWriter.Create(ResultsFileName(test.ResultsGuid), settings))
                    {
                        writer.WriteStartElement("Test");
                        if (Instrument != null)
                        {
                            writer.WriteAttributeString("Instrument", Instrument.Identity.IdentityString);
                        }
                        WriteTestSpecificResults(writer);
                        writer.WriteEndElement();
                    }

                    dbContext.SaveChanges();
                    _TestId = test.Id;
                }
            }
            catch (Exception ex)
            {
                ClsLogger.Error("WriteTestResults", "ClsTestBase", ex.Message, ClsLogger.Levels.WARN);
                ClsGlobal.aErrorWindow.DoMsg(ClsError.StudioErrorEnum.REPORTS_DATABASE_WRITE);
                ClsGlobal.aErrorWindow.Show();
            }
        }

        /// <summary>
        /// Reads the details from the row and the results from its file. Every element of the file
        /// goes to ReadTestSpecificResults, then ReaderFinished runs.
        /// </summary>
        public void ReadTestResults(Reports.Test test)
        {
            try
            {
                _TestId = test.Id;
                TestDateTime = test.DateTime ?? TestDateTime;
                TestOfficer = test.TestOfficer;
                NominalTemperature = test.Temp ?? NominalTemperature;
                TemperatureTolerance = test.TempDev ?? TemperatureTolerance;
                MaximumHumidity = test.Humid ?? MaximumHumidity;
                TestNotes = test.Notes;
                TestSoftwareVer = test.SWVer;

                using (PMReportsContainer dbContext = new PMReportsContainer())
                {
                    Laboratory = dbContext.Contacts.Find(test.LaboratoryId);
                    Customer = dbContext.Contacts.Find(test.CustomerId);
                    // The report reads the manufacturer after this context is gone.
                    Product = dbContext.Products.Include(p => p.Manufacturer).FirstOrDefault(p => p.Id == test.ProductId);
                }

                using (XmlReader reader = XmlReader.Create(ResultsFileName(test.ResultsGuid)))
                {
                    while (reader.Read())
                    {
                        if (reader.IsStartElement())
                        {
                            string identity = reader.GetAttribute("Instrument");
                            if ((reader.Name == "Test") && (identity != null))
                            {
                                Instrument = new ClsInstLink(new ClsPMIdentity(identity));
                            }
                            ReadTestSpecificResults(reader);
                        }
                    }
                }

                ReaderFinished();
            }
            catch (Exception ex)
            {
                ClsLogger.Error("ReadTestResults", "ClsTestBase", ex.Message, ClsLogger.Levels.WARN);
                ClsGlobal.aErrorWindow.DoMsg(ClsError.StudioErrorEnum.REPORTS_DATABASE_READ);
                ClsGlobal.aErrorWindow.Show();
            }
        }

        private static string ResultsFileName(Guid resultsGuid)
        {
            return App.GetAndCreateUserResultsDataPath() + resultsGuid.ToString() + ".xml";
        }

        /// <summary>
        /// Writes the test's attributes on the Test element, then its own child elements.
        /// </summary>
        protected abstract void WriteTestSpecificResults(XmlWriter writer);
        protected abstract void ReadTestSpecificResults(XmlReader reader);
        protected abstract void ReaderFinished();
        #endregion

        #region --- property changed
        public event PropertyChangedEventHandler PropertyChanged;

        protected void onPropertyChanged(object sender, string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
