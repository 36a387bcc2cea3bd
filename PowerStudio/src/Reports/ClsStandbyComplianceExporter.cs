/*
 * Writes the readings of a standby (LPS) test to a CSV file the user picks. The constructor keeps
 * the test and checks the export type. Generate then shows a save dialog, writes a fixed
 * twelve-column header and one row per LPSTimeSpanPoint in collection order. Any failure is
 * reported in the error window instead of being thrown.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using Microsoft.Win32;
using PowerStudio.Logger;
using PowerStudio.Test;

namespace PowerStudio.Reports
{
    class ClsStandbyComplianceExporter
    {
        /// <summary>
        /// Test whose LPSReadings collection supplies the rows; set once in the constructor and
        /// never null after it.
        /// </summary>
        private ClsLPSTest _LPSTest;

        /// <summary>
        /// A null test throws ArgumentException, and an export type outside the six listed values
        /// throws InvalidOperationException, so a constructed exporter always holds a test.
        /// </summary>
        public ClsStandbyComplianceExporter(LPSExportType exportType, ClsLPSTest test)
        {
            if (test == null)
            {
                throw new ArgumentException("LPS Report cannot be exported without a valid reference to LPS Test object)");
            }
            this._LPSTest = test;

            switch (exportType)
            {
                case LPSExportType.LPSExportFullReportAsExcel:
                case LPSExportType.LPSExportResultsSummaryAsExcel:
                case LPSExportType.LPSExportResultsOnlyAsExcel:
                case LPSExportType.LPSExportFullReportAsCsv:
                case LPSExportType.LPSExportResultsSummaryAsCsv:
                case LPSExportType.LPSExportResultsOnlyAsCsv:
                    break;
                default:
                    throw new InvalidOperationException("An attempt to export LPS report in undefined format");
            }
        }

        /// <summary>
        /// Nothing is written if the user cancels, because ShowDialog then returns something other
        /// than true.
        /// </summary>
        public void Generate()
        {
            try
            {
                // An empty culture name gives the invariant culture, so numbers always use '.' as
                // the decimal separator and never clash with the ',' field separator, whatever the
                // user's regional settings.
                CultureInfo CI = new CultureInfo("");
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.FileName = "StandbyResults_" + DateTime.Now.ToString("yyyy-MM-dd_hh-mm-ss", CI);
                saveFileDialog.DefaultExt = ".csv";
                saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                saveFileDialog.Filter = "CSV File (.csv)|*.csv";

                if (saveFileDialog.ShowDialog() == true)
                {
                    String xFpn = saveFileDialog.FileName;

                    // The false argument overwrites an existing file rather than appending to it.
                    using (StreamWriter writer = new StreamWriter(xFpn, false, Encoding.ASCII))
                    {
                        StringBuilder headline = new StringBuilder();

                        headline.Append("\"Time\",");
                        headline.Append("\"Watts\",");
                        headline.Append("\"Ures\",");
                        headline.Append("\"Ulim\",");
                        headline.Append("\"TUR\",");
                        headline.Append("\"Volts\",");
                        headline.Append("\"Amps\",");
                        headline.Append("\"Freq\",");
                        headline.Append("\"PF\",");
                        headline.Append("\"Vcf\",");
                        headline.Append("\"Acf\",");
                        headline.Append("\"Vthc\"");

                        // The header is written even when there are no readings, so an empty test
                        // still gives a one-line file.
                        writer.WriteLine(headline.ToString());

                        if (_LPSTest.LPSReadings.Collection.Count > 0)
                        {
                            foreach (LPSTimeSpanPoint point in _LPSTest.LPSReadings.Collection)
                            {
                                headline.Clear();

                                // Each row must keep the header's column order: the time in quotes
                                // (colons escaped for the TimeSpan format, e.g. "01:05:30"), then
                                // eleven unquoted numbers.
                                headline.Append("\"" + point.Time.ToString("hh\\:mm\\:ss", CI) + "\",");
                                headline.Append(point.Watts.ToString(CI) + ",");
                                headline.Append(point.Ures.ToString(CI) + ",");
                                headline.Append(point.Ulim.ToString(CI) + ",");
                                headline.Append(point.TUR.ToString(CI) + ",");
                                headline.Append(point.Volts.ToString(CI) + ",");
                                headline.Append(point.Amps.ToString(CI) + ",");
                                headline.Append(point.Freq.ToString(CI) + ",");
                                headline.Append(point.PF.ToString(CI) + ",");
                                headline.Append(point.Vcf.ToString(CI) + ",");
                                headline.Append(point.Acf.ToString(CI) + ",");
                                headline.Append(point.Vthc.ToString(CI));

                                writer.WriteLine(headline.ToString());
                            }
                        }
                        writer.Close();
                    }

                }
            }
            catch (Exception Xep)
            {
                // Failures from the dialog, file access or formatting end here: they are logged as
                // a warning and shown to the user, not rethrown.
                ClsLogger.Error("Generate", "ClsStandbyComplianceExporter", Xep.Message, ClsLogger.Levels.WARN);
                ClsGlobal.aErrorWindow.DoMsg("Error exporting Standby Compliance results to a csv file.", Xep.Message);
                ClsGlobal.aErrorWindow.Show();
            }
        }

    }
}
