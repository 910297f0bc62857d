namespace CallHome.Models
{
    /// <summary>
    /// Holds the licence key as a string; Key stays null until a caller sets it.
    /// </summary>
    public class LicenseModel
    {
        public string Key { get; set; }
    }
}
