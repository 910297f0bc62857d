namespace Enums
{
    public enum ExportType
    {
        Csv,
        Xlsx,
        Pdf
    }
}
