/*
 * Tests the results and reports databases in a temporary data folder per test, which the
 * constructor creates and points DataDirectory at and Dispose deletes. Helpers build each database
 * the way its initialiser does. Where the program's own steps need WPF, helpers reach
 * ClsResultsDatabase's private statics by reflection instead: the session id and channel map, the
 * writer worker, and the export settings. RegisterChannel runs before LogReadings, so the session
 * and channel entry exist before any result is committed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using OfficeOpenXml;
using PowerLink;
using PowerStudio.Reports;
using Xunit;
using StudioErrorEnum = PowerStudio.Error.ClsError.StudioErrorEnum;

namespace PowerStudio.Tests.Studio
{
    /// <summary>
    /// A test that opens a database. System.Data.SQLite's package has no native library for arm64,
    /// so there it is skipped.
    /// </summary>
    public sealed class DatabaseFactAttribute : FactAttribute
    {
        public DatabaseFactAttribute()
        {
            // This checks the process architecture, not the machine's, so an x64 process emulated
            // on an arm64 machine still runs these tests.
            if (RuntimeInformation.ProcessArchitecture == Architecture.Arm64)
                Skip = "System.Data.SQLite has no native library for arm64";
        }
    }

    /// <summary>
    /// The two databases as the program uses them, in a data folder of their own.
    /// </summary>
    [Collection("ClsInstManager")]
    public class DatabaseTests : IDisposable
    {
        /// <summary>
        /// Every member reached by reflection here is a private static, so lookups need both flags;
        /// without them GetField and GetMethod return null.
        /// </summary>
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Static;
        /// <summary>
        /// xunit creates a new instance for each test, so each test gets its own empty folder and
        /// fresh database files.
        /// </summary>
        private readonly string DataDirectory = Path.Combine(Path.GetTempPath(), "PowerStudioTests-" + Guid.NewGuid().ToString("N"));

        public DatabaseTests()
        {
            Directory.CreateDirectory(DataDirectory);
            // Connection strings that use |DataDirectory| resolve against this AppDomain value,
            // which is why the database file is expected in this folder.
            AppDomain.CurrentDomain.SetData("DataDirectory", DataDirectory + Path.DirectorySeparatorChar);
        }

        public void Dispose()
        {
            // Pooled connections keep the SQLite files open; clearing the pools first lets the
            // recursive delete remove them.
            System.Data.SQLite.SQLiteConnection.ClearAllPools();
            Directory.Delete(DataDirectory, true);
        }

        /// <summary>
        /// What GenerateDatabase does after deleting the file; its error path opens a window, so
        /// the method itself needs WPF.
        /// </summary>
        private static void GenerateResultsDatabase()
        {
            // The initialiser is set before the context is created, and Initialize(true) forces it
            // to run even if this AppDomain has already initialised the context type.
            ClsResultsDatabase.SetInitialiser();
            using (var db = new PMResultsEntities())
                db.Database.Initialize(true);
        }

        private static void GenerateReportsDatabase()
        {
            ClsReportsDatabase.SetInitialiser();
            using (var db = new PMReportsContainer())
                db.Database.Initialize(true);
        }

        private static void SetPrivate(string field, object value)
        {
            // A null target is used because the fields are static.
            typeof(ClsResultsDatabase).GetField(field, Private).SetValue(null, value);
        }

        /// <summary>
        /// What StartSession writes for one PA4000 channel; StartSession itself reads the
        /// program's settings, whose statics need WPF. Gives the session Id.
        /// </summary>
        private static long RegisterChannel(string serial, InstChNum ch)
        {
            using (var db = new PMResultsEntities())
            {
                // Adding the channel also adds the new instrument, group, channel and accessory it
                // references, and SaveChanges assigns channel.Id.
                var channel = new MeasChannel
                {
                    Instrument = new Instrument { ComType = "VIRTUAL", Identity = new ctIdentity { SerialNum = serial, Type = "PA4000", FWVer = "2.000", ConfStr = "" } },
                    Group = new Group { Wiring = "1p2w", Name = "Group A", FirstChanInGrp = 1 },
                    Channel = new Channel { Identity = new ctIdentity { SerialNum = serial, Type = "STANDARD", FWVer = "", ConfStr = "" } },
                    Accessory = new Accessory { Category = "NONE FITTED", Identity = new ctIdentity { SerialNum = "", Type = "NONE", FWVer = "", ConfStr = "" } },
                    ChNum = (short)ch
                };
                // The session Id comes from the clock rather than the database, for example the
                // current Ticks value.
                var session = new Session { Id = DateTime.Now.Ticks, StartTime = DateTime.Now };
                db.MeasChannelSet.Add(channel);
                db.SessionSet.Add(session);
                db.SaveChanges();

                SetPrivate("ThisSessionId", session.Id);
                // The map is static and outlives a test, so it is cleared to drop entries that
                // point at channel ids in an earlier test's database.
                var ids = (Dictionary<Tuple<string, InstChNum>, ClsChanInfo>)typeof(ClsResultsDatabase).GetField("MeasChanIds", Private).GetValue(null);
                ids.Clear();
                ids.Add(Tuple.Create(serial, ch), new ClsChanInfo(channel.Id, 0));
                return session.Id;
            }
        }

        private static DateTime LogReadings(string serial, params double[] volts)
        {
            // A plain worker is wired to the private DoWork handler and installed as the writer
            // the commits use.
            var writer = new BackgroundWorker();
            writer.DoWork += (DoWorkEventHandler)Delegate.CreateDelegate(typeof(DoWorkEventHandler),
                typeof(ClsResultsDatabase).GetMethod("WriterWorker_DoWork", Private));
            SetPrivate("WriterWorker", writer);
            ClsResultsDatabase.ResultsLogEnabled = true;

            DateTime taken = DateTime.Now;
            foreach (double v in volts)
            {
                // Each reading is stamped one second after the one before, so 229 and 231 get
                // now+1s and now+2s; the last stamp is returned for the FinishTime check.
                taken = taken.AddSeconds(1);
                var result = new MeasResult { Taken = taken, VoltHarms = new VoltHarms(), AmpHarms = new AmpHarms() };
                ClsResultsDatabase.StoreStdResult(v, MeasurementType.Vrms, result.StdResults);
                // Current is derived from the voltage, so 229 V gives about 0.9957 A.
                ClsResultsDatabase.StoreStdResult(v / 230.0, MeasurementType.Arms, result.StdResults);
                // The third-harmonic magnitude is 3 % of the voltage, so 231 V gives 6.93.
                ClsResultsDatabase.StoreHarmResult(v * 0.03, 12.5, 3, result.VoltHarms.Harmonics);
                ClsResultsDatabase.CommitResult(result, serial, InstChNum.Ch1);
                // This waits up to 10 seconds for WritingResults to clear, so each commit finishes
                // before the next begins.
                SpinWait.SpinUntil(() => !ClsResultsDatabase.WritingResults, 10000);
            }
            // As StopSession does, which also updates the main window.
            ClsResultsDatabase.ResultsLogEnabled = false;
            return taken;
        }

        [DatabaseFact]
        public void ResultsDatabase_CreatedWithItsTables()
        {
            GenerateResultsDatabase();

            Assert.True(File.Exists(Path.Combine(DataDirectory, "PMResults.dbf")));
            using (var db = new PMResultsEntities())
            {
                List<string> tables = db.Database.SqlQuery<string>("SELECT Name FROM sqlite_master WHERE (type = 'table')").ToList();
                // Sorting makes the check independent of the order in which tables were created.
                Assert.Equal(new[] { "AccessorySet", "AmpHarmsSet", "ChannelSet", "GroupSet", "InstrumentSet", "MeasChannelSet", "MeasResultSet", "SessionSet", "VoltHarmsSet" },
                    tables.OrderBy(x => x));
            }
        }

        [DatabaseFact]
        public void LoggingSession_ReachesTheDatabase_AndDeletingItRemovesItsReadings()
        {
            GenerateResultsDatabase();
            long sessionId = RegisterChannel("Virtual40001", InstChNum.Ch1);
            DateTime last = LogReadings("Virtual40001", 229.0, 231.0);

            using (var db = new PMResultsEntities())
            {
                // Results are ordered by Taken, so index 1 is the 231 V reading.
                List<MeasResult> results = db.MeasResultSet.Where(x => x.SessionId == sessionId).OrderBy(x => x.Taken).ToList();
                Assert.Equal(new double?[] { 229.0, 231.0 }, results.Select(x => x.StdResults.Vrms));
                Assert.Equal(231.0 * 0.03, results[1].VoltHarms.Harmonics.H3.Magnitude.Value, 9);
                // Watts was never stored, so it stays null.
                Assert.Null(results[1].StdResults.Watts);
                Assert.Equal("Virtual40001", results[0].MeasChannel.Instrument.Identity.SerialNum);
            }
            // Up to one millisecond of difference is allowed between the returned finish time and
            // the last stamp.
            Assert.Equal(last, ClsResultsDatabase.FinishTime(sessionId), TimeSpan.FromMilliseconds(1));

            // The results window deletes a session this way, with SQLite's foreign keys on.
            using (var db = new PMResultsEntities())
            {
                Session session = db.SessionSet.Find(sessionId);
                db.Database.Connection.Open();
                using (var command = db.Database.Connection.CreateCommand())
                {
                    command.CommandText = "PRAGMA foreign_keys = ON";
                    command.ExecuteNonQuery();
                }
                db.SessionSet.Remove(session);
                db.SaveChanges();
                // Foreign keys let the delete cascade to the session's results and harmonics,
                // while the channel row is not a child of the session and remains.
                Assert.Equal(0, db.MeasResultSet.Count());
                Assert.Equal(0, db.VoltHarmsSet.Count());
                Assert.Equal(1, db.MeasChannelSet.Count());
            }
        }

        [DatabaseFact]
        public void Export_WritesASummaryAndASheetPerChannel()
        {
            GenerateResultsDatabase();
            long sessionId = RegisterChannel("Virtual40002", InstChNum.Ch1);
            LogReadings("Virtual40002", 229.5, 230.5);

            // The export's worker, run with what its save dialog sets.
            var file = new FileInfo(Path.Combine(DataDirectory, "Export.xlsx"));
            // These fields hold what the save dialog would set: the target file, the session and a
            // worker that reports progress and supports cancellation.
            SetPrivate("ExportFile", file);
            SetPrivate("ExportSessionId", sessionId);
            SetPrivate("ExportWorker", new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true });
            var args = new DoWorkEventArgs(null);
            // The handler is called directly with a null sender and reports its outcome in
            // args.Result.
            typeof(ClsResultsDatabase).GetMethod("ExportWorker_DoWork", Private).Invoke(null, new object[] { null, args });

            Assert.Equal(StudioErrorEnum.OK, args.Result);
            using (var package = new ExcelPackage(new FileInfo(file.FullName)))
            {
                // The channel sheet is named from the instrument type, the serial's last four
                // characters and the channel.
                Assert.Equal(new[] { "Summary", "PA4000 (0002) Ch1" }, package.Workbook.Worksheets.Select(x => x.Name));
                ExcelWorksheet summary = package.Workbook.Worksheets["Summary"];
                // EPPlus cells are 1-based, so this is row 7, column B.
                Assert.Equal("S/N Virtual40002", summary.Cells[7, 2].Value);
                Assert.Equal("1p2w", summary.Cells[8, 5].Value);

                ExcelWorksheet channel = package.Workbook.Worksheets["PA4000 (0002) Ch1"];
                // The Vrms column is found by its row-1 header, trailing space included; Single
                // throws unless exactly one column matches.
                int vrms = Enumerable.Range(1, channel.Dimension.End.Column).Single(c => (string)channel.Cells[1, c].Value == "Vrms StdResults ");
                Assert.Equal(new[] { 229.5, 230.5 }, new[] { channel.Cells[2, vrms].Value, channel.Cells[3, vrms].Value }.Select(Convert.ToDouble));
                // Row 4 is empty, so only the two logged readings were written.
                Assert.Null(channel.Cells[4, vrms].Value);
            }
        }

        [DatabaseFact]
        public void ReportsDatabase_StoresContactsProductsAndTests()
        {
            GenerateReportsDatabase();
            long testId;
            using (var db = new PMReportsContainer())
            {
                // The contact type is stored as the enum's description text, which the check below
                // expects to be "Manufacturer".
                var maker = new Contact { DateCreated = DateTime.Now, Type = EnumHelper.GetDescription(ContactType.ManufacturerContact, false), CompanyName = "Kettle Works" };
                var product = new Product { DateCreated = DateTime.Now, Description = "Kettle", Manufacturer = maker };
                var test = new Reports.Test { TestType = "LPS", ResultsGuid = Guid.NewGuid(), TempUnits = "°C", SWVer = "1.0", TestOfficer = "A. Tester", Product = product };
                // Adding the test also inserts its product and that product's manufacturer.
                db.Tests.Add(test);
                db.SaveChanges();
                testId = test.Id;
            }

            Assert.Equal("Kettle", ClsReportsDatabase.ProductDescription(testId));
            Assert.Equal("A. Tester", ClsReportsDatabase.TestOfficer(testId));
            // An id with no test gives an empty string, not an exception.
            Assert.Equal("", ClsReportsDatabase.ProductDescription(testId + 1));
            using (var db = new PMReportsContainer())
            {
                Assert.Equal("Manufacturer", db.Contacts.Single().Type);
                Assert.Equal("Kettle Works", db.Products.Single().Manufacturer.CompanyName);
            }

        }
    }
}
