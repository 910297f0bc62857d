using System.Collections.Generic;
using SummaryReport.Models;

namespace SummaryReport.Repositories
{
    /// <summary>
    /// Supplies summary report models as a list for a report to read.
    /// </summary>
    public interface IRepositorySummaryReport
    {
        IList<SummaryReportModel> GetDataSource();
    }
}
