/*
 * Export choices: full report, results summary or results only, each as Excel or CSV.
 */
namespace PowerStudio.Reports
{
	public enum LPSExportType
	{
		LPSExportFullReportAsExcel,
		LPSExportResultsSummaryAsExcel,
		LPSExportResultsOnlyAsExcel,
		LPSExportFullReportAsCsv,
		LPSExportResultsSummaryAsCsv,
		LPSExportResultsOnlyAsCsv
	}
}
