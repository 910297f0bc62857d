using System.Linq;
using Logging.Shared;

namespace BrandingNS
{
    /// <summary>
    /// Single source for company and product names; several other constants here and in
    /// ProductFileName and ProductPaths are composed from these, so a rename changes file names and
    /// folders too.
    /// </summary>
    public class Branding
    {
        public const string CompanyName = "QuadaVia";

        public const string CompanyName_Long = "QuadaVia, Inc.";

        public const string ProductName_WithoutCompany = "Browser Password Inspector";

        /// <summary>
        /// Evaluates to "QuadaVia Browser Password Inspector".
        /// </summary>
        public const string ProductName_Normal = CompanyName + " " + ProductName_WithoutCompany;

        public const string ProductName_TwoLetterShort = "bp";

        public const string ProductName_WithoutCompany_WithoutSpaces = "BrowserPasswordInspector";

        // Used for the main app's window title and also for message boxes. 
        public const string MessageBoxTitle = ProductName_Normal;

        // Copied from Wix's Product element header attribute Id.
        public const string MsiProductId = "42686F60-436A-41CD-A3F8-674F48BA9469";

        // Copied from Wix's Product element header attribute UpgradeCode.
        public const string MsiUpgradeCode = "C84234FB-1F1C-4F9D-9782-8141AB6F489F";

        /// <summary>
        /// Evaluates to "BrowserPasswordInspectorSetup.exe"; the MSI name below follows the same
        /// pattern.
        /// </summary>
        public const string InstallerExeShortFileName = ProductName_WithoutCompany_WithoutSpaces + "Setup.exe";

        public const string InstallerMsiShortFileName = ProductName_WithoutCompany_WithoutSpaces + "Setup.msi";

        public const string SetupBootstrapper_ComponentID_MainInstaller = "MainInstaller";

        public const string ProductOfPreviousGeneration_WixBundleUpgradeCode = "8CAC58E6-FE29-4818-A925-E34F4D5AB72B";
    }
}
