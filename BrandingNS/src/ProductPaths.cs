/*
 * Turns ProductPathSymbolicName values into directory paths, file paths and bare names by parsing
 * each member's text. DATADIR, INSTALLDIR and INSTALLDIRINPROGRAMFILES are resolved directly. Any
 * other directory name is split into a base name, which is resolved recursively, and the remaining
 * segments are appended through UnderscoredPathToPath. File names are marked by DOT, which becomes
 * a period. Each method throws ArgumentException when it is given a name of the wrong kind, and
 * returns an empty string when parsing finds no match.
 */
using System;
using System.IO;

namespace BrandingNS
{
    public class ProductPaths
    {
        public string GetDirectoryPath(ProductPathSymbolicName productPathSymbolicName)
        {
            // The result stays empty when no branch applies or when the part before the first
            // underscore is not a member name.
            string result = string.Empty;

            if (productPathSymbolicName == ProductPathSymbolicName.INSTALLDIR)
            {
                // This can be the module's own folder rather than Program Files, depending on
                // which process is running.
                result = new InstallDirOrBinariesDir().GetInstallDirOrBinariesDir();
            }
            else if (productPathSymbolicName == ProductPathSymbolicName.INSTALLDIRINPROGRAMFILES)
            {
                result = new InstallDirOrBinariesDir().GetInstallDir_InProgramFiles();
            }
            else if (productPathSymbolicName == ProductPathSymbolicName.DATADIR)
            {
                result = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Branding.CompanyName, Branding.ProductName_WithoutCompany) + Path.DirectorySeparatorChar;
            }
            else if (productPathSymbolicName.ToString().Contains("_"))
            {
                string productPathSymbolicNameString = productPathSymbolicName.ToString();

                // File names such as DATADIR_licenseDOTtxt are rejected before any splitting; they
                // belong to GetFilePath.
                if (productPathSymbolicNameString.Contains("DOT"))
                {
                    throw new ArgumentException("ProductPathSymbolicName contains symbolic names for both directories and files. This method expects the symbolic name of a directory.", nameof(productPathSymbolicName));
                }

                // For example, DATADIR_Config_Files_Default splits into the base DATADIR and the
                // rest Config_Files_Default. That gives the data folder, then Config, Files and
                // Default, ending with a separator.
                int firstUnderscore = productPathSymbolicNameString.IndexOf("_", StringComparison.OrdinalIgnoreCase);
                string directorySymbolicName = productPathSymbolicNameString.Substring(0, firstUnderscore);
                productPathSymbolicNameString = productPathSymbolicNameString.Substring(firstUnderscore + 1);
                // The base part has no underscore, so the recursive call ends in one of the three
                // direct branches above or returns an empty string.
                if (Enum.TryParse(directorySymbolicName, out ProductPathSymbolicName directoryProductPathSymbolicNameEnum))
                {
                    result = new UnderscoredPathToPath().ConvertUnderscoredPathToPath(GetDirectoryPath(directoryProductPathSymbolicNameEnum), productPathSymbolicNameString);
                }
            }

            return result;
        }


        public string GetFilePath(ProductPathSymbolicName productPathSymbolicName)
        {
            string result = string.Empty;

            string productPathSymbolicNameString = productPathSymbolicName.ToString();
            // Only names containing DOT denote files.
            if (!productPathSymbolicNameString.Contains("DOT"))
            {
                throw new ArgumentException("ProductPathSymbolicName contains symbolic names for both directories and files. This method expects the symbolic name of a file.", nameof(productPathSymbolicName));
            }

            // The last underscore is used, so the directory part may itself contain underscores.
            // For example, DATADIR_General_scanningParametersDOTxml resolves DATADIR_General to
            // the data folder's General subfolder and appends scanningParameters.xml.
            int lastUnderscore = productPathSymbolicNameString.LastIndexOf("_", StringComparison.OrdinalIgnoreCase);
            // A DOT name with no underscore would leave the result empty.
            if (lastUnderscore >= 0)
            {
                string directorySymbolicName = productPathSymbolicNameString.Substring(0, lastUnderscore);
                productPathSymbolicNameString = productPathSymbolicNameString.Substring(lastUnderscore + 1);
                if (Enum.TryParse(directorySymbolicName, out ProductPathSymbolicName directoryProductPathSymbolicNameEnum))
                {
                    string directoryPath = GetDirectoryPath(directoryProductPathSymbolicNameEnum);
                    // Every DOT becomes a period, so a segment with two DOTs gets two periods.
                    string fileName = productPathSymbolicNameString.Replace("DOT", ".");
                    result = Path.Combine(directoryPath, fileName);
                }
            }

            return result;
        }


        public string GetFileName(ProductPathSymbolicName productPathSymbolicName)
        {
            string result = string.Empty;

            string productPathSymbolicNameString = productPathSymbolicName.ToString();
            if (!productPathSymbolicNameString.Contains("DOT"))
            {
                throw new ArgumentException("ProductPathSymbolicName contains symbolic names for both directories and files. This method expects the symbolic name of a file.", nameof(productPathSymbolicName));
            }

            // Same split as GetFilePath, but the directory is not resolved: INSTALLDIR_dataDOTbin
            // yields data.bin.
            int lastUnderscore = productPathSymbolicNameString.LastIndexOf("_", StringComparison.OrdinalIgnoreCase);
            if (lastUnderscore >= 0)
            {
                productPathSymbolicNameString = productPathSymbolicNameString.Substring(lastUnderscore + 1);
                result = productPathSymbolicNameString.Replace("DOT", ".");
            }

            return result;
        }


        public string GetDirectoryName(ProductPathSymbolicName productPathSymbolicName)
        {
            string result = string.Empty;

            string productPathSymbolicNameString = productPathSymbolicName.ToString();
            if (productPathSymbolicNameString.Contains("DOT"))
            {
                throw new ArgumentException("ProductPathSymbolicName contains symbolic names for both directories and files. This method expects the symbolic name of a directory.", nameof(productPathSymbolicName));
            }

            // With an underscore, the last segment is the folder name, so
            // DATADIR_Config_Files_Default gives Default.
            int lastUnderscore = productPathSymbolicNameString.LastIndexOf("_", StringComparison.OrdinalIgnoreCase);
            if (lastUnderscore >= 0)
            {
                result = productPathSymbolicNameString.Substring(lastUnderscore + 1);
            }
            else
            {
                // Path.GetFileName returns an empty string for a path ending in a separator, so
                // the separator is trimmed first. For example, DATADIR gives
                // Branding.ProductName_WithoutCompany.
                result = Path.GetFileName(GetDirectoryPath(productPathSymbolicName).TrimEnd(Path.DirectorySeparatorChar));
            }

            return result;
        }
    }


    public class ProductFileName
    {
        public const string MainAppExe = "browserpasswordinspector.exe";

        public const string LoggersettingsXml = "loggersettings.xml";

        /// <summary>
        /// UpdaterExe and TroubleshooterExe take the short product name as a prefix.
        /// </summary>
        public const string UpdaterExe = Branding.ProductName_TwoLetterShort + "updater.exe";

        public const string TroubleshooterExe = Branding.ProductName_TwoLetterShort + "troubleshooter.exe";

        /// <summary>
        /// ShouldPreferInstallDir compares the current process name against this name without its
        /// extension.
        /// </summary>
        public const string InstallerHandlerExe = "InstallerHandler.exe";
        public const string ProductdebugXml = "productdebug.xml";

        public const string ProductOverrideIni = "ProductOverride.ini"; 
    }
}
