/*
 * Supplies the report data source as a one-element list. Each call builds a new model around the
 * scan results stored at construction, so callers always get exactly one report row.
 */
using SummaryReport.Models;
using System.Collections.Generic;
using ProductModels;

namespace SummaryReport.Repositories
{
    public class RepositorySummaryReport : IRepositorySummaryReport
    {
        private readonly ScanResults scanResults;

        public RepositorySummaryReport(ScanResults scanResults)
        {
            this.scanResults = scanResults;
        }

        public IList<SummaryReportModel> GetDataSource()
        {
            return new List<SummaryReportModel>() { new SummaryReportModel(scanResults) };
        }
    }
}
