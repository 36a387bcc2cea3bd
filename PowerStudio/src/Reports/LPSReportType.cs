/*
 * Report layouts: full, summary only, results only, or only the watts graph.
 */
namespace PowerStudio.Reports
{
	public enum LPSReportType
	{
		LPSReportFull,
		LPSReportSummaryOnly,
		LPSReportResultsOnly,
		LPSReportWattsGraphOnly
	}

}
