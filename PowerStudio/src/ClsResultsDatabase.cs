/*
 * Keeps a SQLite results database for measurement sessions and exports one recorded session to an
 * Excel workbook. StartSession registers every connected instrument, group, channel and a
 * placeholder accessory, reusing any matching rows. It records a MeasChannel id and a running
 * position for each (instrument serial, channel number) pair and may open a session row.
 * StoreStdResult and StoreHarmResult fill a result's fields, and CommitResult stamps the result
 * with session and channel ids and queues it for a background writer that saves the queue in
 * batches; StopSession turns logging off and lets that writer finish. ExportToExcel asks for a
 * file and runs a second background worker that writes a summary sheet plus one sheet per channel,
 * reporting through ProgressInfo and ExportCompleteEvent.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System.ComponentModel;
using System.Windows.Input;
using Microsoft.Win32;
using System.Data.Common;
using PowerLink;
using PowerStudio.Error;
using PowerStudio.Logger;
using PowerStudio.UserData;
using StudioErrorEnum = PowerStudio.Error.ClsError.StudioErrorEnum;

namespace PowerStudio
{
    /// <summary>
    /// Every member is static, so the process has one logging session, one results queue and one
    /// export at a time.
    /// </summary>
    static class ClsResultsDatabase
    {
        #region Members

        /// <summary>
        /// StartSession sets this when it creates a session row. While it is still -1, CommitResult
        /// drops every result. StopSession does not reset it, so a later StartSession that creates
        /// no session row leaves the earlier id in place.
        /// </summary>
        static long ThisSessionId = -1;             // logging session
        /// <summary>
        /// Copied from the ExportToExcel argument just before the export worker starts.
        /// ExportWorker_DoWork reads it on the worker thread for every query it runs.
        /// </summary>
        static long ExportSessionId = -1;           // session for which to export data
        /// <summary>
        /// Cleared and refilled by each StartSession. Each entry maps an instrument serial and
        /// channel number to that channel's MeasChannel row id and its position in registration
        /// order. CommitResult looks up every incoming result here.
        /// </summary>
        static Dictionary<Tuple<string, InstChNum>, ClsChanInfo> MeasChanIds = new Dictionary<Tuple<string, InstChNum>, ClsChanInfo>();
        /// <summary>
        /// The workbook path chosen in ExportToExcel. Any file already at that path is deleted
        /// before the export starts.
        /// </summary>
        static FileInfo ExportFile = null;
        /// <summary>
        /// Written only by the export handlers: set to 0 when an export starts, fails or is
        /// cancelled, moved by progress reports, and set to 100 on success.
        /// </summary>
        public static ClsExportProgress ProgressInfo = new ClsExportProgress();     // for showing progress to user

        /// <summary>
        /// CommitResult fills this on whichever thread delivers results, and WriterWorker_DoWork
        /// drains it on its own thread, so a concurrent queue is used.
        /// </summary>
        static ConcurrentQueue<MeasResult> ResultQueue = new ConcurrentQueue<MeasResult>();
        /// <summary>
        /// Created once by StartSession. CommitResult starts it again whenever it is idle.
        /// </summary>
        static BackgroundWorker WriterWorker = null;
        /// <summary>
        /// Created once by the first ExportToExcel call, with progress reporting and cancellation
        /// turned on.
        /// </summary>
        static BackgroundWorker ExportWorker = null;

        /// <summary>
        /// Raised at the end of every export run, whether it succeeded, failed or was cancelled. It
        /// carries the worker's completion arguments.
        /// </summary>
        public static event EventHandler ExportCompleteEvent;

        #endregion
        #region Initialiser class

        /// <summary>
        /// This initialiser will create tables.
        /// </summary>
        public class Initialiser : IDatabaseInitializer<PMResultsEntities>
        {
            /// <summary>
            /// Reads the table names once and issues a CREATE TABLE only for each missing name.
            /// Existing tables and their rows are left alone, and a partly built database gets only
            /// the tables it lacks. Column names such as Identity_SerialNum follow Entity
            /// Framework's naming for complex-type properties, so they must stay in step with the
            /// entity model.
            /// </summary>
            public void InitializeDatabase(PMResultsEntities context)
            {
                try
                {
                    // One builder serves every statement. Each later block calls Clear first;
                    // otherwise its CREATE would be appended to the previous statement's text.
                    StringBuilder sql = new StringBuilder();
                    // Lists the user tables from sqlite_master. The Contains checks below are
                    // exact, case-sensitive matches against these names.
                    List<string> tables = context.Database.SqlQuery<string>(
                        "SELECT Name FROM sqlite_master WHERE (type = 'table')").ToList();

                    // StartSession matches rows in this table on all five identity fields before
                    // it inserts a new one.
                    if (!tables.Contains("InstrumentSet"))
                    {
                        sql.Append("CREATE TABLE 'InstrumentSet' (");
                        sql.Append("[Id] integer  PRIMARY KEY, ");
                        sql.Append("[ComType] nvarchar(255)  NOT NULL, ");
                        sql.Append("[Identity_SerialNum] nvarchar(255)  NOT NULL, ");
                        sql.Append("[Identity_Type] nvarchar(255)  NOT NULL, ");
                        sql.Append("[Identity_HWRev] int  NOT NULL, ");
                        sql.Append("[Identity_FWVer] nvarchar(255)  NOT NULL, ");
                        sql.Append("[Identity_ConfStr] nvarchar(255)  NULL )");

                        context.Database.ExecuteSqlCommand(sql.ToString());
                    }

                    // StartSession matches groups here on Name, Wiring and FirstChanInGrp
                    // together.
                    if (!tables.Contains("GroupSet"))
                    {
                        sql.Clear();
                        sql.Append("CREATE TABLE 'GroupSet' (");
                        sql.Append("[Id] integer  PRIMARY KEY, ");
                        sql.Append("[Wiring] nvarchar(255)  NOT NULL, ");
                        sql.Append("[Name] nvarchar(255)  NULL, ");
                        sql.Append("[FirstChanInGrp] int  NOT NULL)");

                        context.Database.ExecuteSqlCommand(sql.ToString());
                    }

                    // Channel rows are matched on identity and CalDate. StartSession always writes
                    // CalDate as null.
                    if (!tables.Contains("ChannelSet"))
                    {
                        sql.Clear();
                        sql.Append("CREATE TABLE 'ChannelSet' (");
                        sql.Append("[Id] integer  PRIMARY KEY, ");
                        sql.Append("[CalDate] datetime  NULL, ");
                        sql.Append("[Identity_SerialNum] nvarchar(255)  NOT NULL, ");
                        sql.Append("[Identity_Type] nvarchar(255)  NOT NULL, ");
                        sql.Append("[Identity_HWRev] int  NOT NULL, ");
                        sql.Append("[Identity_FWVer] nvarchar(255)  NOT NULL, ");
                        sql.Append("[Identity_ConfStr] nvarchar(255)  NULL)");

                        context.Database.ExecuteSqlCommand(sql.ToString());
                    }

                    if (!tables.Contains("AccessorySet"))
                    {
                        sql.Clear();
                        sql.Append("CREATE TABLE 'AccessorySet' (");
                        sql.Append("[Id] integer  PRIMARY KEY, ");
                        sql.Append("[Category] nvarchar(255)  NOT NULL, ");
                        sql.Append("[CalDate] datetime  NULL, ");
                        sql.Append("[Identity_SerialNum] nvarchar(255)  NOT NULL, ");
                        sql.Append("[Identity_Type] nvarchar(255)  NOT NULL, ");
                        sql.Append("[Identity_HWRev] int  NOT NULL, ");
                        sql.Append("[Identity_FWVer] nvarchar(255)  NOT NULL, ");
                        sql.Append("[Identity_ConfStr] nvarchar(255)  NULL)");

                        context.Database.ExecuteSqlCommand(sql.ToString());
                    }

                    // This table is created before SessionSet and MeasChannelSet, which it
                    // references; SQLite accepts a foreign key naming a table that does not exist
                    // yet. With SQLite foreign key enforcement on, deleting a session row removes
                    // its results through ON DELETE CASCADE.
                    if (!tables.Contains("MeasResultSet"))
                    {
                        sql.Clear();
                        sql.Append("CREATE TABLE 'MeasResultSet' (");
                        sql.Append("[Id] integer  PRIMARY KEY, ");
                        sql.Append("[Taken] datetime  NOT NULL, ");
                        sql.Append("[SessionId] integer  NOT NULL, ");
                        // Each of the 48 StdResults columns from here on has a matching case in
                        // StoreStdResult. A new measurement needs a column here and a case there.
                        sql.Append("[StdResults_Vrms] float NULL, ");
                        sql.Append("[StdResults_Arms] float NULL, ");
                        sql.Append("[StdResults_Watts] float NULL, ");
                        sql.Append("[StdResults_VA] float NULL, ");
                        sql.Append("[StdResults_PF] float NULL, ");
                        sql.Append("[StdResults_Z] float NULL, ");
                        sql.Append("[StdResults_R] float NULL, ");
                        sql.Append("[StdResults_X] float NULL, ");
                        sql.Append("[StdResults_Freq] float NULL, ");
                        sql.Append("[StdResults_VAr] float NULL, ");
                        sql.Append("[StdResults_Vpkp] float NULL, ");
                        sql.Append("[StdResults_Vpkn] float NULL, ");
                        sql.Append("[StdResults_Vpk] float NULL, ");
                        sql.Append("[StdResults_Apk] float NULL, ");
                        sql.Append("[StdResults_Apkp] float NULL, ");
                        sql.Append("[StdResults_Apkn] float NULL, ");
                        sql.Append("[StdResults_Vdc] float NULL, ");
                        sql.Append("[StdResults_Adc] float NULL, ");
                        sql.Append("[StdResults_Vcf] float NULL, ");
                        sql.Append("[StdResults_Acf] float NULL, ");
                        sql.Append("[StdResults_Vthd] float NULL, ");
                        sql.Append("[StdResults_Athd] float NULL, ");
                        sql.Append("[StdResults_Vdf] float NULL, ");
                        sql.Append("[StdResults_Adf] float NULL, ");
                        sql.Append("[StdResults_Vtif] float NULL, ");
                        sql.Append("[StdResults_Atif] float NULL, ");
                        sql.Append("[StdResults_Vrng] float NULL, ");
                        sql.Append("[StdResults_Arng] float NULL, ");
                        sql.Append("[StdResults_Hr] float NULL, ");
                        sql.Append("[StdResults_VAHr] float NULL, ");
                        sql.Append("[StdResults_AHr] float NULL, ");
                        sql.Append("[StdResults_Vrmn] float NULL, ");
                        sql.Append("[StdResults_Armn] float NULL, ");
                        sql.Append("[StdResults_Vrmnf] float NULL, ");
                        sql.Append("[StdResults_Armnf] float NULL, ");
                        sql.Append("[StdResults_WHr] float NULL, ");
                        sql.Append("[StdResults_VArHr] float NULL, ");
                        sql.Append("[StdResults_Wav] float NULL, ");
                        sql.Append("[StdResults_PFav] float NULL, ");
                        sql.Append("[StdResults_CVAr] float NULL, ");
                        sql.Append("[StdResults_VAHf] float NULL, ");
                        sql.Append("[StdResults_VArHf] float NULL, ");
                        sql.Append("[StdResults_Vf] float NULL, ");
                        sql.Append("[StdResults_Wf] float NULL, ");
                        sql.Append("[StdResults_Af] float NULL, ");
                        sql.Append("[StdResults_VAf] float NULL, ");
                        sql.Append("[StdResults_VArf] float NULL, ");
                        sql.Append("[StdResults_PFf] float NULL, ");
                        sql.Append("[MeasChannelId] integer  NOT NULL, ");
                        sql.Append("FOREIGN KEY (SessionId) REFERENCES SessionSet(Id) ON DELETE CASCADE, ");
                        sql.Append("FOREIGN KEY (MeasChannelId) REFERENCES MeasChannelSet(Id) )");

                        context.Database.ExecuteSqlCommand(sql.ToString());
                    }

                    // Voltage and current harmonics share the column layout from AppendHarmonics.
                    // Each row points back to one MeasResult and, with cascades enforced, is
                    // removed along with it.
                    if (!tables.Contains("VoltHarmsSet"))
                    {
                        sql.Clear();
                        sql.Append("CREATE TABLE 'VoltHarmsSet' (");
                        sql.Append("[Id] integer  PRIMARY KEY, ");
                        // AppendHarmonics leaves a trailing comma after its last column, so
                        // another column, here MeasResult_Id, must follow it.
                        AppendHarmonics(ref sql);
                        sql.Append("[MeasResult_Id] integer  NOT NULL, ");
                        sql.Append("FOREIGN KEY (MeasResult_Id) REFERENCES MeasResultSet(Id) ON DELETE CASCADE)");

                        context.Database.ExecuteSqlCommand(sql.ToString());
                    }

                    if (!tables.Contains("AmpHarmsSet"))
                    {
                        sql.Clear();
                        sql.Append("CREATE TABLE 'AmpHarmsSet' (");
                        sql.Append("[Id] integer  PRIMARY KEY, ");
                        AppendHarmonics(ref sql);
                        sql.Append("[MeasResult_Id] integer  NOT NULL, ");
                        sql.Append("FOREIGN KEY (MeasResult_Id) REFERENCES MeasResultSet(Id) ON DELETE CASCADE)");

                        context.Database.ExecuteSqlCommand(sql.ToString());
                    }

                    // StartSession writes Id itself from DateTime.Now.Ticks rather than letting
                    // SQLite assign it.
                    if (!tables.Contains("SessionSet"))
                    {
                        sql.Clear();
                        sql.Append("CREATE TABLE 'SessionSet' (");
                        sql.Append("[Id] integer  PRIMARY KEY, ");
                        sql.Append("[StartTime] datetime  NOT NULL, ");
                        sql.Append("[StreamFile] nvarchar(255) NULL)");

                        context.Database.ExecuteSqlCommand(sql.ToString());
                    }

                    // Holds one row per distinct combination of group, instrument, channel,
                    // accessory and channel number. StartSession looks a row up by all five before
                    // inserting.
                    if (!tables.Contains("MeasChannelSet"))
                    {
                        sql.Clear();
                        sql.Append("CREATE TABLE 'MeasChannelSet' (");
                        sql.Append("[Id] integer  PRIMARY KEY, ");
                        sql.Append("[GroupId] integer  NOT NULL, ");
                        sql.Append("[InstrumentId] integer  NOT NULL, ");
                        sql.Append("[ChannelId] integer  NOT NULL, ");
                        sql.Append("[AccessoryId] integer  NOT NULL, ");
                        sql.Append("[ChNum] smallint  NOT NULL, ");
                        sql.Append("FOREIGN KEY (GroupId) REFERENCES GroupSet(Id), ");
                        sql.Append("FOREIGN KEY (InstrumentId) REFERENCES InstrumentSet(Id), ");
                        sql.Append("FOREIGN KEY (ChannelId) REFERENCES ChannelSet(Id), ");
                        sql.Append("FOREIGN KEY (AccessoryId) REFERENCES AccessorySet(Id) )");

                        context.Database.ExecuteSqlCommand(sql.ToString());
                    }
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Must run before the first PMResultsEntities is used, and before GenerateDatabase. Only
        /// then does Entity Framework call this Initialiser instead of its default initializer.
        /// </summary>
        public static void SetInitialiser()
        {
            Database.SetInitializer(new Initialiser());
        }

        #endregion

        #region File formatting

        /// <summary>
        /// Defines table fields for all 99 harmonics
        /// (both Volt and Amp results)
        /// </summary>
        /// <param name="sb"></param>
        static private void AppendHarmonics(ref StringBuilder sb)
        {
            // Column pairs run in order from H1 to H99, 198 columns in all. They match the H1 to
            // H99 fields that StoreHarmResult fills.
            sb.Append("[Harmonics_H1_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H1_Phase] float NULL, ");
            sb.Append("[Harmonics_H2_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H2_Phase] float NULL, ");
            sb.Append("[Harmonics_H3_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H3_Phase] float NULL, ");
            sb.Append("[Harmonics_H4_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H4_Phase] float NULL, ");
            sb.Append("[Harmonics_H5_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H5_Phase] float NULL, ");
            sb.Append("[Harmonics_H6_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H6_Phase] float NULL, ");
            sb.Append("[Harmonics_H7_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H7_Phase] float NULL, ");
            sb.Append("[Harmonics_H8_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H8_Phase] float NULL, ");
            sb.Append("[Harmonics_H9_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H9_Phase] float NULL, ");
            sb.Append("[Harmonics_H10_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H10_Phase] float NULL, ");
            sb.Append("[Harmonics_H11_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H11_Phase] float NULL, ");
            sb.Append("[Harmonics_H12_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H12_Phase] float NULL, ");
            sb.Append("[Harmonics_H13_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H13_Phase] float NULL, ");
            sb.Append("[Harmonics_H14_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H14_Phase] float NULL, ");
            sb.Append("[Harmonics_H15_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H15_Phase] float NULL, ");
            sb.Append("[Harmonics_H16_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H16_Phase] float NULL, ");
            sb.Append("[Harmonics_H17_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H17_Phase] float NULL, ");
            sb.Append("[Harmonics_H18_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H18_Phase] float NULL, ");
            sb.Append("[Harmonics_H19_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H19_Phase] float NULL, ");
            sb.Append("[Harmonics_H20_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H20_Phase] float NULL, ");
            sb.Append("[Harmonics_H21_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H21_Phase] float NULL, ");
            sb.Append("[Harmonics_H22_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H22_Phase] float NULL, ");
            sb.Append("[Harmonics_H23_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H23_Phase] float NULL, ");
            sb.Append("[Harmonics_H24_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H24_Phase] float NULL, ");
            sb.Append("[Harmonics_H25_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H25_Phase] float NULL, ");
            sb.Append("[Harmonics_H26_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H26_Phase] float NULL, ");
            sb.Append("[Harmonics_H27_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H27_Phase] float NULL, ");
            sb.Append("[Harmonics_H28_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H28_Phase] float NULL, ");
            sb.Append("[Harmonics_H29_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H29_Phase] float NULL, ");
            sb.Append("[Harmonics_H30_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H30_Phase] float NULL, ");
            sb.Append("[Harmonics_H31_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H31_Phase] float NULL, ");
            sb.Append("[Harmonics_H32_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H32_Phase] float NULL, ");
            sb.Append("[Harmonics_H33_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H33_Phase] float NULL, ");
            sb.Append("[Harmonics_H34_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H34_Phase] float NULL, ");
            sb.Append("[Harmonics_H35_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H35_Phase] float NULL, ");
            sb.Append("[Harmonics_H36_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H36_Phase] float NULL, ");
            sb.Append("[Harmonics_H37_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H37_Phase] float NULL, ");
            sb.Append("[Harmonics_H38_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H38_Phase] float NULL, ");
            sb.Append("[Harmonics_H39_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H39_Phase] float NULL, ");
            sb.Append("[Harmonics_H40_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H40_Phase] float NULL, ");
            sb.Append("[Harmonics_H41_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H41_Phase] float NULL, ");
            sb.Append("[Harmonics_H42_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H42_Phase] float NULL, ");
            sb.Append("[Harmonics_H43_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H43_Phase] float NULL, ");
            sb.Append("[Harmonics_H44_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H44_Phase] float NULL, ");
            sb.Append("[Harmonics_H45_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H45_Phase] float NULL, ");
            sb.Append("[Harmonics_H46_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H46_Phase] float NULL, ");
            sb.Append("[Harmonics_H47_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H47_Phase] float NULL, ");
            sb.Append("[Harmonics_H48_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H48_Phase] float NULL, ");
            sb.Append("[Harmonics_H49_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H49_Phase] float NULL, ");
            sb.Append("[Harmonics_H50_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H50_Phase] float NULL, ");
            sb.Append("[Harmonics_H51_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H51_Phase] float NULL, ");
            sb.Append("[Harmonics_H52_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H52_Phase] float NULL, ");
            sb.Append("[Harmonics_H53_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H53_Phase] float NULL, ");
            sb.Append("[Harmonics_H54_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H54_Phase] float NULL, ");
            sb.Append("[Harmonics_H55_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H55_Phase] float NULL, ");
            sb.Append("[Harmonics_H56_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H56_Phase] float NULL, ");
            sb.Append("[Harmonics_H57_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H57_Phase] float NULL, ");
            sb.Append("[Harmonics_H58_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H58_Phase] float NULL, ");
            sb.Append("[Harmonics_H59_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H59_Phase] float NULL, ");
            sb.Append("[Harmonics_H60_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H60_Phase] float NULL, ");
            sb.Append("[Harmonics_H61_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H61_Phase] float NULL, ");
            sb.Append("[Harmonics_H62_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H62_Phase] float NULL, ");
            sb.Append("[Harmonics_H63_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H63_Phase] float NULL, ");
            sb.Append("[Harmonics_H64_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H64_Phase] float NULL, ");
            sb.Append("[Harmonics_H65_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H65_Phase] float NULL, ");
            sb.Append("[Harmonics_H66_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H66_Phase] float NULL, ");
            sb.Append("[Harmonics_H67_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H67_Phase] float NULL, ");
            sb.Append("[Harmonics_H68_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H68_Phase] float NULL, ");
            sb.Append("[Harmonics_H69_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H69_Phase] float NULL, ");
            sb.Append("[Harmonics_H70_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H70_Phase] float NULL, ");
            sb.Append("[Harmonics_H71_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H71_Phase] float NULL, ");
            sb.Append("[Harmonics_H72_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H72_Phase] float NULL, ");
            sb.Append("[Harmonics_H73_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H73_Phase] float NULL, ");
            sb.Append("[Harmonics_H74_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H74_Phase] float NULL, ");
            sb.Append("[Harmonics_H75_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H75_Phase] float NULL, ");
            sb.Append("[Harmonics_H76_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H76_Phase] float NULL, ");
            sb.Append("[Harmonics_H77_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H77_Phase] float NULL, ");
            sb.Append("[Harmonics_H78_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H78_Phase] float NULL, ");
            sb.Append("[Harmonics_H79_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H79_Phase] float NULL, ");
            sb.Append("[Harmonics_H80_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H80_Phase] float NULL, ");
            sb.Append("[Harmonics_H81_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H81_Phase] float NULL, ");
            sb.Append("[Harmonics_H82_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H82_Phase] float NULL, ");
            sb.Append("[Harmonics_H83_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H83_Phase] float NULL, ");
            sb.Append("[Harmonics_H84_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H84_Phase] float NULL, ");
            sb.Append("[Harmonics_H85_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H85_Phase] float NULL, ");
            sb.Append("[Harmonics_H86_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H86_Phase] float NULL, ");
            sb.Append("[Harmonics_H87_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H87_Phase] float NULL, ");
            sb.Append("[Harmonics_H88_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H88_Phase] float NULL, ");
            sb.Append("[Harmonics_H89_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H89_Phase] float NULL, ");
            sb.Append("[Harmonics_H90_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H90_Phase] float NULL, ");
            sb.Append("[Harmonics_H91_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H91_Phase] float NULL, ");
            sb.Append("[Harmonics_H92_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H92_Phase] float NULL, ");
            sb.Append("[Harmonics_H93_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H93_Phase] float NULL, ");
            sb.Append("[Harmonics_H94_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H94_Phase] float NULL, ");
            sb.Append("[Harmonics_H95_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H95_Phase] float NULL, ");
            sb.Append("[Harmonics_H96_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H96_Phase] float NULL, ");
            sb.Append("[Harmonics_H97_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H97_Phase] float NULL, ");
            sb.Append("[Harmonics_H98_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H98_Phase] float NULL, ");
            sb.Append("[Harmonics_H99_Magnitude] float NULL, ");
            sb.Append("[Harmonics_H99_Phase] float NULL, ");
        }

        #endregion

        #region Export to Excel

        /// <summary>
        /// Returns false until StartSession creates the writer. After that it is true only while a
        /// batch is being saved. StopSession uses it to choose between showing the finalising
        /// message and clearing the recording status.
        /// </summary>
        public static bool WritingResults
        {
            get
            {
                if (WriterWorker == null)
                    return false;
                return WriterWorker.IsBusy;
            }
        }

        /// <summary>
        /// Returns false before the first export. After that it is true while the export worker is
        /// running.
        /// </summary>
        public static bool ExportingResults
        {
            get
            {
                if (ExportWorker == null)
                    return false;
                return ExportWorker.IsBusy;
            }
        }

        /// <summary>
        /// Runs when the export worker ends, on the thread that started it when that thread has a
        /// synchronization context. That lets it use the error window and the mouse cursor.
        /// </summary>
        static void ExportWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Cancelled is checked first because reading e.Result after a cancelled run throws
            // InvalidOperationException. A cancelled run also returns before the workbook is
            // saved, so no file is written.
            if (!e.Cancelled)
            {
                // A run that was not cancelled always ends with a StudioErrorEnum in e.Result,
                // because DoWork's catch covers the whole body.
                StudioErrorEnum res = (StudioErrorEnum)e.Result;
                if (res != StudioErrorEnum.OK)
                {
                    ClsGlobal.aErrorWindow.DoMsg(res);
                    ClsGlobal.aErrorWindow.Show();
                    ProgressInfo.PercentComplete = 0;
                }
                else
                {
                    // Progress bar finish-up.
                    ProgressInfo.PercentComplete = 100;
                }
            }
            else
            {
                ProgressInfo.PercentComplete = 0;
            }

            // Clears the wait cursor that ExportToExcel set, in every outcome.
            Mouse.OverrideCursor = null;

            // fire a completion event to front-end.
            if (ExportCompleteEvent != null)
            {
                // The front end receives the worker as sender and can read Cancelled from e to
                // tell the outcomes apart.
                ExportCompleteEvent(sender, e);
            }
        }

        /// <summary>
        /// A little jumpy, never mind...
        /// </summary>
        static void ExportWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Passes the worker's percentage into ProgressInfo for the UI. DoWork reports 1
            // percent per header and per instrument, then a larger fixed step per channel sheet,
            // so the bar moves unevenly.
            ProgressInfo.PercentComplete = e.ProgressPercentage;
        }

        /// <summary>
        /// Only requests cancellation. DoWork checks the flag before each instrument and before
        /// each channel sheet, so the current one finishes first and RunWorkerCompleted then sees
        /// Cancelled. Call this only after an export has created the worker.
        /// </summary>
        public static void CancelExport()
        {
            ExportWorker.CancelAsync();
        }

        /// <summary>
        /// Builds the workbook in two passes over the session's distinct measurement channels. The
        /// first pass writes a Summary sheet listing each instrument and its channels; the second
        /// writes one sheet per channel holding every result row. Any exception is logged and ends
        /// the run with RESULTS_EXPORT_WRITE in e.Result.
        /// </summary>
        static void ExportWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Sets the invariant culture on this worker thread, so the dates and numbers formatted
            // below do not follow the user's regional settings.
            Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            StudioErrorEnum result = StudioErrorEnum.OK;
            try
            {
                // Counts progress from 0: the header adds 1, each instrument adds 1, each channel
                // sheet adds a share of the rest, and the end reports 100.
                int percent = 0;

                PMResultsEntities db = new PMResultsEntities();
                ExcelPackage ep = new ExcelPackage(ExportFile);
                ExcelWorksheet ws = ep.Workbook.Worksheets.Add("Summary");

                // Simple header layout for summary sheet.
                int row = 1, col = 1;
                // Holds the workbook's creation time first. It is reused below for the session's
                // start time.
                DateTime whenMade = DateTime.Now;
                ws.Cells[row, col].Style.Font.Bold = true;
                ws.Cells[row, col].Style.Font.Size = 14;
                // Each row++ moves down one line: title on row 1, creation time on row 2,
                // recording time on row 3, leaving row at 4.
                ws.Cells[row++, col].Value = (Properties.Resources.ProgPublisherFull + " " + Properties.Resources.ProgName + " measurement results" + " - summary information");
                ws.Cells[row++, col].Value = string.Format("This file was created on: {0} at {1}", whenMade.ToLongDateString(), whenMade.ToShortTimeString());

                // Find returns null when the session id has no row. Reading StartTime then throws,
                // which ends the export through the catch.
                whenMade = db.SessionSet.Find(ExportSessionId).StartTime;
                ws.Cells[row++, col].Value = string.Format("The data was recorded on: {0} at {1}", whenMade.ToLongDateString(), whenMade.ToShortTimeString());

                ExportWorker.ReportProgress(++percent);

                // These queries are deferred. channelList, instList and the per-instrument
                // channels query the database again each time they are enumerated, including the
                // ToList count and the sheet loop further down.
                var channelList =
                    (from m in db.MeasResultSet
                     select new { m.MeasChannel, m.SessionId })
                    .Where(x => x.SessionId == ExportSessionId)
                    .Select(x => new { Channel = x.MeasChannel }).Distinct();

                // Lists each instrument that produced results in this session once.
                var instList =
                    channelList.Select(x => new { Instru = x.Channel.Instrument }).Distinct();

                int col1 = col;
                // The ++row leaves row 4 blank. The bold heading goes on row 5, and the column
                // headings on row 6.
                ws.Row(++row).Style.Font.Bold = true;
                ws.Cells[row, col].Style.Font.Size = 12;
                ws.Cells[row++, col].Value = "Equipment setup:";
                ws.Row(row).Style.Font.Bold = true;
                ws.Cells[row, col++].Value = "Device";
                ws.Cells[row, col++].Value = "Serial No.";
                ws.Cells[row, col++].Value = "F/W Ver.";
                ws.Cells[row, col++].Value = "Group Name";
                ws.Cells[row, col++].Value = "Group Wiring";
                // Five headings leave col at 6, so colsSizedTo is 5 and rowsSizedTo is 6, the
                // heading row.
                int colsSizedTo = col - 1;
                int rowsSizedTo = row;

                foreach (var inst in instList)
                {
                    // Abort silently, as some data may be written already.
                    if (ExportWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Each instrument gets one row with type, serial and firmware in columns 1 to
                    // 3, for example row 7. Its channels follow on rows 8, 9 and so on.
                    int col2 = col1;
                    ws.Cells[++row, col2++].Value = inst.Instru.Identity.Type;
                    ws.Cells[row, col2++].Value = "S/N " + inst.Instru.Identity.SerialNum;
                    ws.Cells[row++, col2++].Value = inst.Instru.Identity.FWVer;

                    // channel group config.

                    var channels = from chan in channelList
                                   where chan.Channel.InstrumentId == inst.Instru.Id
                                   select chan;

                    foreach (var chan in channels)
                    {
                        col2 = col1;
                        // The channel label goes in column 1, right aligned so it stands apart
                        // from the device names. The channel serial goes in column 2, and the
                        // group name and wiring in columns 4 and 5.
                        ws.Cells[row, col2].Value = "Ch" + chan.Channel.ChNum.ToString();
                        ws.Cells[row, col2++].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                        ws.Cells[row, col2++].Value = chan.Channel.Channel.Identity.SerialNum;
                        col2++;     // formulae: mult ratio + primary magnitudes
                        ws.Cells[row, col2++].Value = chan.Channel.Group.Name;
                        ws.Cells[row++, col2++].Value = chan.Channel.Group.Wiring;
                    }

                    // ++percent increments first and the result is capped at 100, so each
                    // instrument adds one percent.
                    ExportWorker.ReportProgress(percent = (++percent > 100 ? 100 : percent));
                }

                // Autofit looks only at the heading row and the first row below it. Column widths
                // therefore follow the headings and the first instrument's details.
                ws.Cells[rowsSizedTo, col1, rowsSizedTo + 1, colsSizedTo].AutoFitColumns();
                FormatPage(ws, false);
                // Splits the remaining progress evenly using integer division. After two
                // instruments percent is 3, and four channels then give (100 - 3) / 4 = 24 per
                // sheet.
                int percInc = (100 - percent) / channelList.ToList().Count;

                // now generate messy sheets.
                foreach (var c in channelList)
                {
                    // Abort silently...
                    if (ExportWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // The name is the instrument type, the last four characters of its serial in
                    // brackets, then the channel. For example, type X with serial 12345678 on
                    // channel 3 gives "X (5678) Ch3".
                    StringBuilder sheetname = new StringBuilder();
                    sheetname.Append(c.Channel.Instrument.Identity.Type + " (");
                    sheetname.Append(c.Channel.Instrument.Identity.SerialNum.Substring(
                        c.Channel.Instrument.Identity.SerialNum.Length - 4) + ") ");
                    sheetname.Append("Ch" + c.Channel.ChNum.ToString());
                    ws = ep.Workbook.Worksheets.Add(sheetname.ToString());

                    // Selects only this channel's rows within the exported session.
                    var results = db.MeasResultSet.Where(
                        res => res.MeasChannelId == c.Channel.Id && res.SessionId == ExportSessionId);
                    // The projection's property order fixes the sheet's column order: Taken
                    // becomes column 1, then the standard results, the voltage harmonics and the
                    // current harmonics.
                    var r2 = from vc in results
                             select new { vc.Taken, vc.StdResults, VoltHarms = vc.VoltHarms.Harmonics, AmpHarms = vc.AmpHarms.Harmonics };

                    // Flattens the nested result objects into plain columns, one per leaf value,
                    // with one row per result.
                    DataTable t = ToDataTable(r2);
                    // Passing true writes the column names as a header in row 1, so data starts at
                    // row 2, the row the hiding check below reads.
                    ws.Cells[1, 1].LoadFromDataTable(t, true);

                    ws.Row(1).Style.Font.Bold = true;
                    // Column 1 holds Taken, so this applies a day-first date and time format to
                    // it.
                    ws.Column(1).Style.Numberformat.Format = "dd/mm/yyyy hh:mm:ss";

                    // Fits only the Taken column, using its first data cell.
                    ws.Cells[2, 1].AutoFitColumns();
                    // A column is hidden when its first data row reads NaN or empty, so the
                    // decision rests on the first reading only. A reading stored as null leaves
                    // its cell empty.
                    for (int x = 2; x <= t.Columns.Count; x++) // skip taken
                    {
                        string s = Convert.ToString(ws.Cells[2, x].Value);
                        if (s == "NaN" || s == "")
                        {
                            ws.Column(x).Hidden = true;
                        }
                    }
                    // Channel sheets print in landscape because of their width.
                    FormatPage(ws, true);
                    // Adds the per-sheet step and caps the total at 100.
                    ExportWorker.ReportProgress(percent = (100 < (percent + percInc) ? 100 : (percent + percInc)));
                }

                ep.Workbook.Properties.Title = Properties.Resources.ProgName + " Results Export";
                ep.Workbook.Properties.Author = Properties.Resources.ProgPublisher + " " + Properties.Resources.ProgName;
                ep.Workbook.Properties.Comments = "This workbook contains all results taken during a " + Properties.Resources.ProgName + " recording session";
                ep.Workbook.Properties.Company = Properties.Resources.ProgPublisherFull;
                // EPPlus writes the package to ExportFile only here. A run that ends earlier
                // through cancellation or an exception leaves no workbook on disk.
                ep.Save();
                // The final 100 covers what the integer per-sheet step left over, for example 99
                // after four sheets of 24 from 3.
                ExportWorker.ReportProgress(100);
            }
            catch (Exception ex)
            {
                // The message goes to the log. The user sees the error through RunWorkerCompleted.
                result = StudioErrorEnum.RESULTS_EXPORT_WRITE;
                ClsLogger.Error("ExportToExcel", "", ex.Message, ClsLogger.Levels.WARN);
            }

            e.Result = result;
        }

        /// <summary>
        /// Main method to generate an excel workbook from session data.
        /// </summary>
        /// <param name="SessionId">session to save</param>
        public static bool ExportToExcel(long SessionId)
        {
            // Returns true only when the user picked a file and no export was running, meaning the
            // worker was started. The outcome is reported later through ExportCompleteEvent.
            bool proceed = false;
            try
            {
                // Suggests the publisher name followed by Export as the file name, and offers only
                // .xlsx files.
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.FileName = Properties.Resources.ProgPublisher + "Export";
                dlg.DefaultExt = ".xlsx";
                dlg.Filter = "Open Excel File (.xlsx)|*.xlsx";

                // ShowDialog returns a nullable bool. Only true counts as a confirmed choice.
                bool? result = dlg.ShowDialog();

                // The worker and its three handlers are set up only once, so later exports do not
                // attach the handlers again.
                if (ExportWorker == null)
                {
                    ExportWorker = new BackgroundWorker();
                    ExportWorker.WorkerReportsProgress = true;
                    ExportWorker.WorkerSupportsCancellation = true;
                    ExportWorker.DoWork += ExportWorker_DoWork;
                    ExportWorker.RunWorkerCompleted += ExportWorker_RunWorkerCompleted;
                    ExportWorker.ProgressChanged += ExportWorker_ProgressChanged;
                }

                // A second export requested while one is running is refused, and the call returns
                // false.
                if (result == true && !ExportWorker.IsBusy)
                {
                    string s = dlg.FileName;
                    ExportFile = new FileInfo(s);
                    // An existing file is deleted because ExcelPackage opens a workbook already at
                    // the path, and adding the Summary sheet would then clash with the old one. A
                    // fresh FileInfo is taken so its Exists value reflects the deletion.
                    if (ExportFile.Exists)
                    {
                        ExportFile.Delete();
                        ExportFile = new FileInfo(s);
                    }
                    ProgressInfo.PercentComplete = 0;
                    // The wait cursor stays until ExportWorker_RunWorkerCompleted clears it.
                    Mouse.OverrideCursor = Cursors.Wait;
                    // Set before RunWorkerAsync because DoWork reads this static field on the
                    // worker thread.
                    ExportSessionId = SessionId;
                    ExportWorker.RunWorkerAsync();
                    proceed = true;
                }
            }
            catch (Exception ex)
            {
                // Errors raised before the worker starts, such as from the dialog or the file
                // deletion, are logged and shown here, and the call returns false.
                ClsLogger.Error("ExportToExcel", "", ex.Message, ClsLogger.Levels.WARN);
                ClsGlobal.aErrorWindow.DoMsg(StudioErrorEnum.RESULTS_EXPORT_WRITE);
                ClsGlobal.aErrorWindow.Show();
            }

            return proceed;
        }

        /// <summary>
        /// Sets the page header, footer and orientation of a worksheet.
        /// </summary>
        static void FormatPage(ExcelWorksheet ws, bool bLandscape)
        {
            // Uses Excel header codes: &16 sets 16-point text, &U underlines it, and the quoted
            // part picks the font.
            ws.HeaderFooter.OddHeader.CenteredText =
                    "&16&U&\"Arial,Regular Bold\" " +
                    Properties.Resources.ProgName + " Results Export";
            // &P and &N are Excel's page number and page count codes, so the footer reads, for
            // example, "Page 2 of 5". &A prints the sheet name, and &Z&F prints the file's path
            // followed by its name.
            ws.HeaderFooter.OddFooter.RightAlignedText = string.Format("Page {0} of {1}", "&P", "&N");
            ws.HeaderFooter.OddFooter.CenteredText = "&A";
            ws.HeaderFooter.OddFooter.LeftAlignedText = "&Z&F";
            // Only channel sheets pass true. The Summary sheet keeps the printer's default
            // orientation.
            if (bLandscape)
            {
                ws.PrinterSettings.Orientation = eOrientation.Landscape;
            }
        }

        // Fits sqlite data to excel columns...
        static DataTable ToDataTable<T>(IEnumerable<T> varlist)
        {
            // Builds the columns from the first record only, then adds every record, including the
            // first, as a row. An empty sequence gives a table with no columns, and a null one
            // returns at once.
            DataTable dtReturn = new DataTable();
            bool generateCols = false;

            if (varlist == null) return dtReturn;


            foreach (T rec in varlist)
            {
                if (!generateCols)
                {
                    // Column names and types come from the first record's runtime type, so every
                    // later record must have the same shape.
                    GetColumnData(rec, dtReturn);
                    generateCols = true;
                }

                DataRow dr = dtReturn.NewRow();
                GetRowData(dr, rec);
                dtReturn.Rows.Add(dr);
            }
            return dtReturn;
        }

        static void GetColumnData<T>(T rec, DataTable dTab, string master = "")
        {
            // Walks the record's public properties by reflection. A property whose type is a class
            // is recursed into. Any other type becomes a column, with Nullable<T> unwrapped to T
            // because DataColumn does not accept nullable types.
            PropertyInfo[] propertyInfo = rec.GetType().GetProperties();

            foreach (PropertyInfo prop in propertyInfo)
            {
                Type propType = prop.PropertyType;

                if (propType.IsGenericType &&
                    propType.GetGenericTypeDefinition() == typeof(Nullable<>))
                {
                    propType = propType.GetGenericArguments()[0];
                }

                if (propType.IsClass)
                {
                    object o = prop.GetValue(rec, null);
                    // Names are built from the property name, a space, then the enclosing names.
                    // Vrms inside StdResults becomes "Vrms StdResults ", and Taken becomes "Taken
                    // ". If H1 under VoltHarms is a class, its Magnitude becomes "Magnitude H1
                    // VoltHarms ". Every name therefore ends with a space.
                    GetColumnData(o, dTab, prop.Name + " " + master);
                }
                else
                {
                    dTab.Columns.Add(new DataColumn(prop.Name + " " + master, propType));
                }
            }
        }

        static void GetRowData<T>(DataRow dr, T rec, string master = "")
        {
            // Repeats GetColumnData's walk and name building exactly, so each value lands in the
            // column made for it. The two methods must change together.
            PropertyInfo[] propertyInfo = rec.GetType().GetProperties();
            foreach (PropertyInfo prop in propertyInfo)
            {
                Type propType = prop.PropertyType;

                if (propType.IsGenericType &&
                    propType.GetGenericTypeDefinition() == typeof(Nullable<>))
                {
                    propType = propType.GetGenericArguments()[0];
                }

                if (propType.IsClass)
                {
                    object o = prop.GetValue(rec, null);
                    GetRowData(dr, o, prop.Name + " " + master);
                }
                else
                {
                    object o = prop.GetValue(rec, null);

                    // DataRow takes DBNull.Value, not null, as its missing-value marker.
                    if (o == null)
                    {
                        dr[prop.Name + " " + master] = DBNull.Value; // this is to overcome an anomalous bug, not sure why these become null but OK?
                    }
                    else
                    {
                        dr[prop.Name + " " + master] = o;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Compares all five identity fields with ==. For strings this is an ordinal comparison,
        /// and two nulls count as equal.
        /// </summary>
        static private bool EqualIdentities(ctIdentity id1, ctIdentity id2)
        {
            return (id1.ConfStr == id2.ConfStr &&
                id1.FWVer == id2.FWVer &&
                id1.HWRev == id2.HWRev &&
                id1.SerialNum == id2.SerialNum &&
                id1.Type == id2.Type);
        }

        /// <summary>
        /// A significant amount of tablepushing here...
        /// It's recommended that this method is only called in an
        /// exceptional circumstance; Manual startup, better off put in app settings
        /// </summary>
        public static void GenerateDatabase()
        {
            // Deletes the database file in the app domain's DataDirectory, then rebuilds it.
            // CreateIfNotExists makes the file, and Initialize(true) forces the registered
            // initializer to run, which creates the tables when SetInitialiser has been called.
            // Every recorded session is lost.
            try
            {
                PMResultsEntities context = new PMResultsEntities();
                // GetData returns null when DataDirectory was never set. ToString then throws, and
                // the catch handles it.
                string file = Path.Combine(AppDomain.CurrentDomain.GetData("DataDirectory").ToString(), "PMResults.dbf");

                // File.Delete does not throw when the file is missing, so a first run with no file
                // goes on to create it.
                File.Delete(file);
                context.Database.CreateIfNotExists();       // file dbf
                context.Database.Initialize(true);          // tables

                context.SaveChanges();                      // just in case!
            }
            catch (Exception ex)
            {
                ClsLogger.Error("GenerateDatabase", "", ex.Message, ClsLogger.Levels.WARN);
                ClsGlobal.aErrorWindow.DoMsg(StudioErrorEnum.RESULTS_DATABASE_WRITE);
                ClsGlobal.aErrorWindow.Show();
            }
        }

        /// <summary>
        /// Gates CommitResult, StoreStdResult and StoreHarmResult. StartSession sets it to true on
        /// success, and StopSession sets it to false.
        /// </summary>
        public static bool ResultsLogEnabled { get; set; }

        /// <summary>
        /// Useful for export etc., return the last result of that session, can be used
        /// to generate statistics.
        /// </summary>
        /// <param name="SessionId"></param>
        /// <returns></returns>
        public static DateTime FinishTime(long SessionId)
        {
            // Takes the latest Taken among the session's results. When the session has no results,
            // the query has no value to return and Entity Framework throws; nothing here catches
            // that, so the caller sees the exception. The initial value is overwritten whenever
            // the query succeeds.
            DateTime dt = new DateTime(0);
            using (PMResultsEntities db = new PMResultsEntities())
            {
                dt = db.MeasResultSet
                                .Where(x => x.SessionId == SessionId)
                                .Max(x => x.Taken);
            }

            return dt;
        }

        /// <summary>
        /// Small and mightily air tight concurrency...
        /// gets rid of all results, in a seperate thread,
        /// keeps the database updated with an async method.
        /// Mainly prevents high contention with PowerLink eventhandling
        /// normally results aren't consumed by the database quickly enough, and
        /// can lead to memory overflow...
        /// </summary>
        static void WriterWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Drains the whole queue into one context and saves it with a single SaveChanges, so
            // each run inserts one batch.
            StudioErrorEnum result = StudioErrorEnum.OK;
            try
            {
                using (PMResultsEntities db = new PMResultsEntities())
                {
                    db.Database.Connection.Open();
                    // Change detection and validation are turned off to cut the per-entity cost of
                    // Add and SaveChanges. The results are only inserted here, never modified.
                    db.Configuration.AutoDetectChangesEnabled = false;
                    db.Configuration.ValidateOnSaveEnabled = false;

                    using (DbCommand cmd = db.Database.Connection.CreateCommand())
                    {
                        // Turns off SQLite's rollback journal for this connection. This means
                        // fewer writes per batch, but no journal to roll back a save that is
                        // interrupted.
                        cmd.CommandText = "PRAGMA journal_mode = OFF";
                        cmd.ExecuteNonQuery();
                    }

                    MeasResult newResult;
                    // The loop also takes items enqueued while it runs, and ends when it finds the
                    // queue empty. Results enqueued after that wait until a later CommitResult
                    // finds the worker idle and starts it again.
                    while (ResultQueue.Count > 0)
                    {
                        if (ResultQueue.TryDequeue(out newResult))
                        {
                            db.MeasResultSet.Add(newResult);
                        }
                    }

                    // Each queued MeasResult already carries its Id, session id and channel id
                    // from CommitResult. Adding it also adds any harmonics objects it references,
                    // so they are saved in the same call.
                    db.SaveChanges();
                    db.Database.Connection.Close();
                    db.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Logs the failure. The finally block hands the error code to the completion
                // handler.
                ClsLogger.Error("WriterWorker", "", ex.Message, ClsLogger.Levels.WARN);
                result = StudioErrorEnum.RESULTS_DATABASE_WRITE;
            }
            finally
            {
                e.Result = result;
            }
        }

        /// <summary>
        /// This is a "true" background method, with the GUI you'll need to finish up.
        /// </summary>
        static void WriterWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs after every batch and shows an error for each failed one. Once StopSession has
            // turned logging off, the batch that finishes clears the "Finalising Data..." status
            // that StopSession set.
            StudioErrorEnum result = (StudioErrorEnum)e.Result;
            if (result != StudioErrorEnum.OK)
            {
                ClsGlobal.aErrorWindow.DoMsg(result);
                ClsGlobal.aErrorWindow.Show();
            }
            if (!ResultsLogEnabled)
            {
                ClsGlobal.MainWnd.SetRecordingStatus(false);
            }
        }

        /// <summary>
        /// Event delegated from front-end - propagated to back-end.
        /// </summary>
        /// <param name="Result">MeasResult from a PowerLink DAC event Result</param>
        /// <param name="serial">Channel Serial Number</param>
        /// <param name="Chan">Logical Instrument Channel Number</param>
        public static void CommitResult(MeasResult Result, string serial, InstChNum Chan)
        {
            // Drops the result unless StartSession has created a session and logging is on.
            // ThisSessionId becomes non-negative only after StartSession has created WriterWorker,
            // so the worker is never null past this check.
            if (ThisSessionId < 0 || !ResultsLogEnabled)
                return;

            Result.SessionId = ThisSessionId;
            Tuple<string, InstChNum> key = new Tuple<string, InstChNum>(serial, Chan);
            // The indexer throws KeyNotFoundException for any serial and channel pair StartSession
            // did not register. Next, Id is set to the capture time in ticks plus the channel's
            // position: a reading taken at tick count T on positions 0, 1 and 2 gets T, T+1 and
            // T+2.
            Result.MeasChannelId = MeasChanIds[key].Id;

            // all results share the reference of all measurements, cool!
            Result.Id = Result.Taken.Ticks + MeasChanIds[key].Position;

            // Enqueues first, then starts the writer if it is idle. A writer that is already
            // running picks the item up, provided its loop has not yet found the queue empty.
            ResultQueue.Enqueue(Result);
            if (!WriterWorker.IsBusy)
            {
                WriterWorker.RunWorkerAsync();      // Meanwhile, in another universe...
            }
        }

        /// <summary>
        /// Flags the database update mechanism to stop, aka sessions...
        /// </summary>
        public static void StopSession()
        {
            // Only turns logging off. A running writer still saves what is queued, and its
            // completion handler then clears the status. ThisSessionId keeps its value.
            if (ResultsLogEnabled)
            {
                ResultsLogEnabled = false;
                if (WritingResults)
                {
                    ClsGlobal.MainWnd.SetRecordingStatus(true, "Finalising Data...");
                }
                else
                {
                    ClsGlobal.MainWnd.SetRecordingStatus(false);
                }
            }
        }

        /// <summary>
        /// events handling whether StartSession can proceed etc.
        /// synchronously, into the database.
        /// </summary>
        public static bool StartSession(bool bRestart = false)
        {
            // Rebuilds MeasChanIds from the current connections, inserting instrument, group,
            // channel, accessory and MeasChannel rows only where no matching row exists, and may
            // create a session row. Any exception shows RESULTS_DATABASE_WRITE and returns false
            // with logging unchanged. Otherwise logging is turned on and the method returns true,
            // even when no instrument is connected.
            bool bGood = false;
            try
            {
                // The writer and its handlers are created only once and are then reused by every
                // session.
                if (WriterWorker == null)
                {
                    WriterWorker = new BackgroundWorker();
                    WriterWorker.DoWork += WriterWorker_DoWork;
                    WriterWorker.RunWorkerCompleted += WriterWorker_RunWorkerCompleted;
                }

                // One context serves all the lookups and inserts below, so rows found or saved
                // earlier stay tracked while later rows reference their ids.
                PMResultsEntities db = new PMResultsEntities();

                // Initialise - attribute equal unique ids to ensure children get added
                // Instruments/Sessions/Channels build up a blank timeline here...
                MeasChanIds.Clear();
                // j counts channels across all instruments and groups. It becomes the position
                // that CommitResult adds to each result's Id.
                int j = 0;
                foreach (var pm in ClsSettingData.Instruments.PMConnectionList)
                {
                    ClsInstrument Inst = pm.Instrument;
                    bGood = true;
                    // HWRev and ConfStr are always 0 and an empty string here, so a change of
                    // serial, name or firmware produces a new instrument row.
                    ctIdentity identity = new ctIdentity
                    {
                        SerialNum = Inst.Serial,
                        Type = Inst.Name,
                        HWRev = 0,
                        FWVer = Inst.Firmware,
                        ConfStr = ""
                    };

                    Instrument inst = new Instrument
                    {
                        Identity = identity,
                        ComType = Inst.ConnectionName
                    };

                    // Loads the whole table and matches in memory, because LINQ to Entities cannot
                    // translate a call to EqualIdentities into SQL.
                    List<Instrument> lstInst = db.InstrumentSet.ToList();
                    Instrument Inst1 = lstInst.Find(x => (EqualIdentities(x.Identity, identity)));
                    if (Inst1 == null)
                    {
                        // After the insert, the table is read again to get back the stored row
                        // with its assigned Id.
                        db.InstrumentSet.Add(inst);
                        db.SaveChanges();
                        lstInst = db.InstrumentSet.ToList();
                        Inst1 = lstInst.Find(x => (EqualIdentities(x.Identity, inst.Identity)));
                    }

                    // Holds the fitted channels reported by the connected device. It is indexed
                    // below by attached channel number.
                    var chanInfo = Inst.PMConnection.PMxxxx.Identity.FittedChannels.Values;

                    foreach (var pgpair in Inst.PhysicalGroupDict)
                    {
                        ClsPhysicalGroup pg = pgpair.Value;

                        // Groups are stored by wiring description, name and first channel. A group
                        // whose wiring changes therefore gets a new row.
                        Group grprec = new Group
                        {
                            Wiring = EnumHelper.GetDescription(pg.Wiring, true),
                            Name = pg.GroupName,
                            FirstChanInGrp = pg.FirstChannel
                        };

                        List<Group> lstGrps = db.GroupSet.ToList();
                        Group Grp = lstGrps.Find(x => (x.FirstChanInGrp == grprec.FirstChanInGrp && x.Name == grprec.Name && x.Wiring == grprec.Wiring));

                        if (Grp == null)
                        {
                            db.GroupSet.Add(grprec);
                            db.SaveChanges();
                            lstGrps = db.GroupSet.ToList();
                            Grp = lstGrps.Find(x => (x.FirstChanInGrp == grprec.FirstChanInGrp && x.Name == grprec.Name && x.Wiring == grprec.Wiring));
                        }

                        foreach (var chnum in pg.AttachedChannelList)
                        {
                            // Attached channel numbers start at 1 and chanInfo starts at 0, so
                            // channel 1 reads element 0.
                            ClsFittedChannel cChan = chanInfo[chnum - 1];

                            // Each channel is identified only by its serial, with type STANDARD
                            // and the other fields left empty.
                            identity = new ctIdentity
                            {
                                SerialNum = cChan.ChannelSerial,
                                Type = "STANDARD",
                                HWRev = 0,
                                FWVer = "",
                                ConfStr = ""
                            };

                            Channel chanrec = new Channel
                            {
                                Identity = identity,
                                CalDate = null
                            };


                            List<Channel> lstChans = db.ChannelSet.ToList();
                            // Both CalDates are null here. In C#, null compared with null is
                            // equal, so an existing channel with the same serial and no
                            // calibration date matches.
                            Channel Chan = lstChans.Find(x => (EqualIdentities(x.Identity, identity) && x.CalDate == chanrec.CalDate));

                            if (Chan == null)
                            {
                                db.ChannelSet.Add(chanrec);
                                db.SaveChanges();
                                lstChans = db.ChannelSet.ToList();
                                Chan = lstChans.Find(x => (EqualIdentities(x.Identity, identity) && x.CalDate == chanrec.CalDate));
                            }

                            // Every channel gets the same placeholder accessory row, with type
                            // NONE and category NONE FITTED. It is created on first use and found
                            // on every later pass.
                            identity = new ctIdentity
                            {
                                SerialNum = "",
                                Type = "NONE",
                                HWRev = 0,
                                FWVer = "",
                                ConfStr = ""
                            };

                            Accessory accrec = new Accessory
                            {
                                Identity = identity,
                                Category = "NONE FITTED",
                                CalDate = null
                            };

                            List<Accessory> lstAccs = db.AccessorySet.ToList();
                            Accessory Acc = lstAccs.Find(x => (EqualIdentities(x.Identity, identity) && x.CalDate == accrec.CalDate && x.Category == accrec.Category));

                            if (Acc == null)
                            {
                                db.AccessorySet.Add(accrec);
                                db.SaveChanges();
                                lstAccs = db.AccessorySet.ToList();
                                Acc = lstAccs.Find(x => (EqualIdentities(x.Identity, identity) && x.CalDate == accrec.CalDate && x.Category == accrec.Category));
                            }

                            // This query is translated to SQL and runs when Any or FirstOrDefault
                            // enumerates it, matching all five MeasChannel fields.
                            var cid = from mc in db.MeasChannelSet
                                      where mc.ChannelId == Chan.Id &&
                                      mc.AccessoryId == Acc.Id &&
                                      mc.GroupId == Grp.Id &&
                                      mc.InstrumentId == Inst1.Id &&
                                      mc.ChNum == (short)cChan.ChannelNum

                                      select mc;

                            if (!cid.Any())
                            {
                                MeasChannel measChannel = new MeasChannel
                                {
                                    ChannelId = Chan.Id,
                                    AccessoryId = Acc.Id,
                                    GroupId = Grp.Id,
                                    InstrumentId = Inst1.Id,
                                    ChNum = (short)cChan.ChannelNum
                                };
                                db.MeasChannelSet.Add(measChannel);
                                db.SaveChanges();
                                // The same query is rebuilt after the insert so FirstOrDefault
                                // below reads the stored row with its Id.
                                cid = from mc in db.MeasChannelSet
                                      where mc.ChannelId == Chan.Id &&
                                      mc.AccessoryId == Acc.Id &&
                                      mc.GroupId == Grp.Id &&
                                      mc.InstrumentId == Inst1.Id &&
                                      mc.ChNum == (short)cChan.ChannelNum
                                      select mc;
                            }

                            // By this point a matching row exists, either found earlier or just
                            // inserted.
                            long channelIdToAdd = cid.FirstOrDefault().Id;

                            // The key pairs the instrument serial with the fitted channel's
                            // number, the same pair CommitResult receives. Add throws
                            // ArgumentException when a pair occurs twice, which lands in the catch
                            // and returns false.
                            MeasChanIds.Add(new Tuple<string, InstChNum>(Inst.Serial, cChan.ChannelNum), new ClsChanInfo(channelIdToAdd, j++));
                        }
                    }
                }

                // bGood is true only if at least one instrument is connected. A session row is
                // created when measurements are also running, or on a restart (the upload of
                // Start, before the running flag is set again); otherwise ThisSessionId keeps its
                // earlier value.
                if (bGood && (ClsGlobal.MeasurementsRunningFlag || bRestart))
                {
                    // The session Id is taken from the current tick count, and StartTime from a
                    // separate DateTime.Now read.
                    Session sess = new Session
                    {
                        Id = DateTime.Now.Ticks,
                        StartTime = DateTime.Now
                    };

                    db.SessionSet.Add(sess);
                    db.SaveChanges();
                    // Reads back the stored row by its StartTime to get the Id that CommitResult
                    // will stamp on results.
                    var uid = from ses in db.SessionSet where ses.StartTime == sess.StartTime select ses;
                    ThisSessionId = uid.FirstOrDefault().Id;
                }
            }
            catch (Exception ex)
            {
                ClsLogger.Error("StartSession", "", ex.Message, ClsLogger.Levels.WARN);
                ClsGlobal.aErrorWindow.DoMsg(StudioErrorEnum.RESULTS_DATABASE_WRITE);
                ClsGlobal.aErrorWindow.Show();

                return false;
            }

            // Enabled even when no session row was created; CommitResult still drops results while
            // ThisSessionId is negative.
            ResultsLogEnabled = true;
            // A restart leaves the recording status as it was. A fresh start switches it on.
            if (!bRestart)
            {
                ClsGlobal.MainWnd.SetRecordingStatus(true);
            }

            return true;
        }

        /// <summary>
        /// Route results through to db rather than a generic referencing system.
        /// </summary>
        public static void StoreHarmResult(double mag, double phas, int HarmNum, ctHarmonics Harms)
        {
            // Writes one harmonic's magnitude and phase into the caller's ctHarmonics, which is
            // saved later along with its MeasResult. Does nothing while logging is off.
            if (!ResultsLogEnabled)
                return;

            // Case n writes field Hn, which Entity Framework maps to the Harmonics_Hn_Magnitude
            // and Harmonics_Hn_Phase columns. A HarmNum outside 1 to 99 matches no case and
            // changes nothing. For example, HarmNum 3 with magnitude 1.2 and phase 45 sets H3 to
            // those two values.
            switch (HarmNum)
            {
                case 1:
                    Harms.H1.Magnitude = mag;
                    Harms.H1.Phase = phas;
                    break;
                case 2:
                    Harms.H2.Magnitude = mag;
                    Harms.H2.Phase = phas;
                    break;
                case 3:
                    Harms.H3.Magnitude = mag;
                    Harms.H3.Phase = phas;
                    break;
                case 4:
                    Harms.H4.Magnitude = mag;
                    Harms.H4.Phase = phas;
                    break;
                case 5:
                    Harms.H5.Magnitude = mag;
                    Harms.H5.Phase = phas;
                    break;
                case 6:
                    Harms.H6.Magnitude = mag;
                    Harms.H6.Phase = phas;
                    break;
                case 7:
                    Harms.H7.Magnitude = mag;
                    Harms.H7.Phase = phas;
                    break;
                case 8:
                    Harms.H8.Magnitude = mag;
                    Harms.H8.Phase = phas;
                    break;
                case 9:
                    Harms.H9.Magnitude = mag;
                    Harms.H9.Phase = phas;
                    break;
                case 10:
                    Harms.H10.Magnitude = mag;
                    Harms.H10.Phase = phas;
                    break;
                case 11:
                    Harms.H11.Magnitude = mag;
                    Harms.H11.Phase = phas;
                    break;
                case 12:
                    Harms.H12.Magnitude = mag;
                    Harms.H12.Phase = phas;
                    break;
                case 13:
                    Harms.H13.Magnitude = mag;
                    Harms.H13.Phase = phas;
                    break;
                case 14:
                    Harms.H14.Magnitude = mag;
                    Harms.H14.Phase = phas;
                    break;
                case 15:
                    Harms.H15.Magnitude = mag;
                    Harms.H15.Phase = phas;
                    break;
                case 16:
                    Harms.H16.Magnitude = mag;
                    Harms.H16.Phase = phas;
                    break;
                case 17:
                    Harms.H17.Magnitude = mag;
                    Harms.H17.Phase = phas;
                    break;
                case 18:
                    Harms.H18.Magnitude = mag;
                    Harms.H18.Phase = phas;
                    break;
                case 19:
                    Harms.H19.Magnitude = mag;
                    Harms.H19.Phase = phas;
                    break;
                case 20:
                    Harms.H20.Magnitude = mag;
                    Harms.H20.Phase = phas;
                    break;
                case 21:
                    Harms.H21.Magnitude = mag;
                    Harms.H21.Phase = phas;
                    break;
                case 22:
                    Harms.H22.Magnitude = mag;
                    Harms.H22.Phase = phas;
                    break;
                case 23:
                    Harms.H23.Magnitude = mag;
                    Harms.H23.Phase = phas;
                    break;
                case 24:
                    Harms.H24.Magnitude = mag;
                    Harms.H24.Phase = phas;
                    break;
                case 25:
                    Harms.H25.Magnitude = mag;
                    Harms.H25.Phase = phas;
                    break;
                case 26:
                    Harms.H26.Magnitude = mag;
                    Harms.H26.Phase = phas;
                    break;
                case 27:
                    Harms.H27.Magnitude = mag;
                    Harms.H27.Phase = phas;
                    break;
                case 28:
                    Harms.H28.Magnitude = mag;
                    Harms.H28.Phase = phas;
                    break;
                case 29:
                    Harms.H29.Magnitude = mag;
                    Harms.H29.Phase = phas;
                    break;
                case 30:
                    Harms.H30.Magnitude = mag;
                    Harms.H30.Phase = phas;
                    break;
                case 31:
                    Harms.H31.Magnitude = mag;
                    Harms.H31.Phase = phas;
                    break;
                case 32:
                    Harms.H32.Magnitude = mag;
                    Harms.H32.Phase = phas;
                    break;
                case 33:
                    Harms.H33.Magnitude = mag;
                    Harms.H33.Phase = phas;
                    break;
                case 34:
                    Harms.H34.Magnitude = mag;
                    Harms.H34.Phase = phas;
                    break;
                case 35:
                    Harms.H35.Magnitude = mag;
                    Harms.H35.Phase = phas;
                    break;
                case 36:
                    Harms.H36.Magnitude = mag;
                    Harms.H36.Phase = phas;
                    break;
                case 37:
                    Harms.H37.Magnitude = mag;
                    Harms.H37.Phase = phas;
                    break;
                case 38:
                    Harms.H38.Magnitude = mag;
                    Harms.H38.Phase = phas;
                    break;
                case 39:
                    Harms.H39.Magnitude = mag;
                    Harms.H39.Phase = phas;
                    break;
                case 40:
                    Harms.H40.Magnitude = mag;
                    Harms.H40.Phase = phas;
                    break;
                case 41:
                    Harms.H41.Magnitude = mag;
                    Harms.H41.Phase = phas;
                    break;
                case 42:
                    Harms.H42.Magnitude = mag;
                    Harms.H42.Phase = phas;
                    break;
                case 43:
                    Harms.H43.Magnitude = mag;
                    Harms.H43.Phase = phas;
                    break;
                case 44:
                    Harms.H44.Magnitude = mag;
                    Harms.H44.Phase = phas;
                    break;
                case 45:
                    Harms.H45.Magnitude = mag;
                    Harms.H45.Phase = phas;
                    break;
                case 46:
                    Harms.H46.Magnitude = mag;
                    Harms.H46.Phase = phas;
                    break;
                case 47:
                    Harms.H47.Magnitude = mag;
                    Harms.H47.Phase = phas;
                    break;
                case 48:
                    Harms.H48.Magnitude = mag;
                    Harms.H48.Phase = phas;
                    break;
                case 49:
                    Harms.H49.Magnitude = mag;
                    Harms.H49.Phase = phas;
                    break;
                case 50:
                    Harms.H50.Magnitude = mag;
                    Harms.H50.Phase = phas;
                    break;
                case 51:
                    Harms.H51.Magnitude = mag;
                    Harms.H51.Phase = phas;
                    break;
                case 52:
                    Harms.H52.Magnitude = mag;
                    Harms.H52.Phase = phas;
                    break;
                case 53:
                    Harms.H53.Magnitude = mag;
                    Harms.H53.Phase = phas;
                    break;
                case 54:
                    Harms.H54.Magnitude = mag;
                    Harms.H54.Phase = phas;
                    break;
                case 55:
                    Harms.H55.Magnitude = mag;
                    Harms.H55.Phase = phas;
                    break;
                case 56:
                    Harms.H56.Magnitude = mag;
                    Harms.H56.Phase = phas;
                    break;
                case 57:
                    Harms.H57.Magnitude = mag;
                    Harms.H57.Phase = phas;
                    break;
                case 58:
                    Harms.H58.Magnitude = mag;
                    Harms.H58.Phase = phas;
                    break;
                case 59:
                    Harms.H59.Magnitude = mag;
                    Harms.H59.Phase = phas;
                    break;
                case 60:
                    Harms.H60.Magnitude = mag;
                    Harms.H60.Phase = phas;
                    break;
                case 61:
                    Harms.H61.Magnitude = mag;
                    Harms.H61.Phase = phas;
                    break;
                case 62:
                    Harms.H62.Magnitude = mag;
                    Harms.H62.Phase = phas;
                    break;
                case 63:
                    Harms.H63.Magnitude = mag;
                    Harms.H63.Phase = phas;
                    break;
                case 64:
                    Harms.H64.Magnitude = mag;
                    Harms.H64.Phase = phas;
                    break;
                case 65:
                    Harms.H65.Magnitude = mag;
                    Harms.H65.Phase = phas;
                    break;
                case 66:
                    Harms.H66.Magnitude = mag;
                    Harms.H66.Phase = phas;
                    break;
                case 67:
                    Harms.H67.Magnitude = mag;
                    Harms.H67.Phase = phas;
                    break;
                case 68:
                    Harms.H68.Magnitude = mag;
                    Harms.H68.Phase = phas;
                    break;
                case 69:
                    Harms.H69.Magnitude = mag;
                    Harms.H69.Phase = phas;
                    break;
                case 70:
                    Harms.H70.Magnitude = mag;
                    Harms.H70.Phase = phas;
                    break;
                case 71:
                    Harms.H71.Magnitude = mag;
                    Harms.H71.Phase = phas;
                    break;
                case 72:
                    Harms.H72.Magnitude = mag;
                    Harms.H72.Phase = phas;
                    break;
                case 73:
                    Harms.H73.Magnitude = mag;
                    Harms.H73.Phase = phas;
                    break;
                case 74:
                    Harms.H74.Magnitude = mag;
                    Harms.H74.Phase = phas;
                    break;
                case 75:
                    Harms.H75.Magnitude = mag;
                    Harms.H75.Phase = phas;
                    break;
                case 76:
                    Harms.H76.Magnitude = mag;
                    Harms.H76.Phase = phas;
                    break;
                case 77:
                    Harms.H77.Magnitude = mag;
                    Harms.H77.Phase = phas;
                    break;
                case 78:
                    Harms.H78.Magnitude = mag;
                    Harms.H78.Phase = phas;
                    break;
                case 79:
                    Harms.H79.Magnitude = mag;
                    Harms.H79.Phase = phas;
                    break;
                case 80:
                    Harms.H80.Magnitude = mag;
                    Harms.H80.Phase = phas;
                    break;
                case 81:
                    Harms.H81.Magnitude = mag;
                    Harms.H81.Phase = phas;
                    break;
                case 82:
                    Harms.H82.Magnitude = mag;
                    Harms.H82.Phase = phas;
                    break;
                case 83:
                    Harms.H83.Magnitude = mag;
                    Harms.H83.Phase = phas;
                    break;
                case 84:
                    Harms.H84.Magnitude = mag;
                    Harms.H84.Phase = phas;
                    break;
                case 85:
                    Harms.H85.Magnitude = mag;
                    Harms.H85.Phase = phas;
                    break;
                case 86:
                    Harms.H86.Magnitude = mag;
                    Harms.H86.Phase = phas;
                    break;
                case 87:
                    Harms.H87.Magnitude = mag;
                    Harms.H87.Phase = phas;
                    break;
                case 88:
                    Harms.H88.Magnitude = mag;
                    Harms.H88.Phase = phas;
                    break;
                case 89:
                    Harms.H89.Magnitude = mag;
                    Harms.H89.Phase = phas;
                    break;
                case 90:
                    Harms.H90.Magnitude = mag;
                    Harms.H90.Phase = phas;
                    break;
                case 91:
                    Harms.H91.Magnitude = mag;
                    Harms.H91.Phase = phas;
                    break;
                case 92:
                    Harms.H92.Magnitude = mag;
                    Harms.H92.Phase = phas;
                    break;
                case 93:
                    Harms.H93.Magnitude = mag;
                    Harms.H93.Phase = phas;
                    break;
                case 94:
                    Harms.H94.Magnitude = mag;
                    Harms.H94.Phase = phas;
                    break;
                case 95:
                    Harms.H95.Magnitude = mag;
                    Harms.H95.Phase = phas;
                    break;
                case 96:
                    Harms.H96.Magnitude = mag;
                    Harms.H96.Phase = phas;
                    break;
                case 97:
                    Harms.H97.Magnitude = mag;
                    Harms.H97.Phase = phas;
                    break;
                case 98:
                    Harms.H98.Magnitude = mag;
                    Harms.H98.Phase = phas;
                    break;
                case 99:
                    Harms.H99.Magnitude = mag;
                    Harms.H99.Phase = phas;
                    break;
            }
        }

        /// <summary>
        /// Route results through to db rather than a generic referencing system.
        /// </summary>
        public static void StoreStdResult(double reading, MeasurementType type, ctStdResults tResults)
        {
            // Writes one reading into the caller's ctStdResults, which is saved later along with
            // its MeasResult. Does nothing while logging is off.
            if (!ResultsLogEnabled)
                return;

            // Each of the 48 StdResults columns created by the Initialiser has a case here, mapped
            // to StdResults_ plus the field name. Any other MeasurementType matches no case and
            // leaves the results unchanged.
            switch (type)
            {
                case MeasurementType.Vrms:
                    tResults.Vrms = reading;
                    break;
                case MeasurementType.Arms:
                    tResults.Arms = reading;
                    break;
                case MeasurementType.Watts:
                    tResults.Watts = reading;
                    break;
                case MeasurementType.VA:
                    tResults.VA = reading;
                    break;
                case MeasurementType.VAr:
                    tResults.VAr = reading;
                    break;
                case MeasurementType.Freq:
                    tResults.Freq = reading;
                    break;
                case MeasurementType.PF:
                    tResults.PF = reading;
                    break;
                case MeasurementType.Vpkp:
                    tResults.Vpkp = reading;
                    break;
                case MeasurementType.Vpkn:
                    tResults.Vpkn = reading;
                    break;
                case MeasurementType.Vpk:
                    tResults.Vpk = reading;
                    break;
                case MeasurementType.Apkp:
                    tResults.Apkp = reading;
                    break;
                case MeasurementType.Apkn:
                    tResults.Apkn = reading;
                    break;
                case MeasurementType.Apk:
                    tResults.Apk = reading;
                    break;
                case MeasurementType.Vdc:
                    tResults.Vdc = reading;
                    break;
                case MeasurementType.Adc:
                    tResults.Adc = reading;
                    break;
                case MeasurementType.Vrmn:
                    tResults.Vrmn = reading;
                    break;
                case MeasurementType.Armn:
                    tResults.Armn = reading;
                    break;
                case MeasurementType.Vcf:
                    tResults.Vcf = reading;
                    break;
                case MeasurementType.Acf:
                    tResults.Acf = reading;
                    break;
                case MeasurementType.Z:
                    tResults.Z = reading;
                    break;
                case MeasurementType.R:
                    tResults.R = reading;
                    break;
                case MeasurementType.X:
                    tResults.X = reading;
                    break;
                case MeasurementType.Hr:
                    tResults.Hr = reading;
                    break;
                case MeasurementType.WHr:
                    tResults.WHr = reading;
                    break;
                case MeasurementType.VAHr:
                    tResults.VAHr = reading;
                    break;
                case MeasurementType.VArHr:
                    tResults.VArHr = reading;
                    break;
                case MeasurementType.AHr:
                    tResults.AHr = reading;
                    break;
                case MeasurementType.Wav:
                    tResults.Wav = reading;
                    break;
                case MeasurementType.PFav:
                    tResults.PFav = reading;
                    break;
                case MeasurementType.CVAr:
                    tResults.CVAr = reading;
                    break;
                case MeasurementType.VAHf:
                    tResults.VAHf = reading;
                    break;
                case MeasurementType.VArHf:
                    tResults.VArHf = reading;
                    break;
                case MeasurementType.Vf:
                    tResults.Vf = reading;
                    break;
                case MeasurementType.Af:
                    tResults.Af = reading;
                    break;
                case MeasurementType.Wf:
                    tResults.Wf = reading;
                    break;
                case MeasurementType.VAf:
                    tResults.VAf = reading;
                    break;
                case MeasurementType.VArf:
                    tResults.VArf = reading;
                    break;
                case MeasurementType.PFf:
                    tResults.PFf = reading;
                    break;
                case MeasurementType.Vrmnf:
                    tResults.Vrmnf = reading;
                    break;
                case MeasurementType.Armnf:
                    tResults.Armnf = reading;
                    break;
                case MeasurementType.Vthd:
                    tResults.Vthd = reading;
                    break;
                case MeasurementType.Athd:
                    tResults.Athd = reading;
                    break;
                case MeasurementType.Vdf:
                    tResults.Vdf = reading;
                    break;
                case MeasurementType.Adf:
                    tResults.Adf = reading;
                    break;
                case MeasurementType.Vtif:
                    tResults.Vtif = reading;
                    break;
                case MeasurementType.Atif:
                    tResults.Atif = reading;
                    break;
                case MeasurementType.Vrng:
                    tResults.Vrng = reading;
                    break;
                case MeasurementType.Arng:
                    tResults.Arng = reading;
                    break;
            }
        }
    }
}
