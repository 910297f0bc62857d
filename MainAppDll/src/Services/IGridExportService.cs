/*
 * Exports grid data to a file, picks an export file name per ExportType, and writes ScanResults as
 * PDF.
 */
using Enums;
using ProductModels;

namespace MainAppDll.Services
{
    public interface IGridExportService
    {
        void Export(string fileName);

        string GetExportFileName(ExportType exportType);

        void ExportAsReportToPdf(ScanResults scanResults, string path);
    }
}
