namespace Enums
{
    /// <summary>
    /// The formats of a grid export; the main application, which implements IGridExportService,
    /// names them.
    /// </summary>
    public enum ExportType
    {
    }
}
