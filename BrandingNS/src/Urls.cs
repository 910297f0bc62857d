/*
 * Holds the web and service addresses used by the program. All are full https addresses except
 * Bpt_BaseUri, which is a bare host name with no scheme.
 */
namespace BrandingNS
{
    public class Urls
    {
        public const string Autoupdate_BaseUri = "https://api.updates.vendor.example";

        public const string QuadaviaDotCom = "https://www.vendor.example";

        public const string Bpt_BaseUri = "bpt.vendor.example";

        public const string Wpt_Licenses_Url = "https://api.wpt.vendor.example/v1/licenses";

        public const string ProductManual = "https://support.vendor.example/hc/en-us/articles/360048423413";

        public const string Bpi_Auth_Url = "https://auth.vendor.example/bpi";
    }
}
