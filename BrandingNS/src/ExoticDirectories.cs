/*
 * Builds folder paths that sit around the product's own data and install folders: the company
 * folder under common application data and its Logs and Update subfolders, the install folder's
 * parent, and a backup sibling of the data folder. Each call rebuilds its path from the special
 * folders or ProductPaths. Every path except the backup one ends with a directory separator.
 */
using System;
using System.IO;

namespace BrandingNS
{
    public class ExoticDirectories
    {
        public string GetDataDir_Parent_LogsDir()
        {
            return Path.Combine(GetDataDir_Parent_Dir(), "Logs") + Path.DirectorySeparatorChar;
        }


        public string GetDataDir_Parent_Dir()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Branding.CompanyName) + Path.DirectorySeparatorChar;
        }


        /// <summary>
        /// Sibling of the data folder with ".bak" appended, no trailing separator, e.g.
        /// "...\QuadaVia\Browser Password Inspector.bak".
        /// </summary>
        public string GetDataDir_Backup_Dir()
        {
            // The data folder path ends with a separator, so it is trimmed first; otherwise ".bak"
            // would be appended after the separator instead of to the folder name.
            return new ProductPaths().GetDirectoryPath(ProductPathSymbolicName.DATADIR).TrimEnd(Path.DirectorySeparatorChar) + ".bak";
        }


        public string GetInstallDir_Parent_Dir()
        {
            // The install path is trimmed first because Directory.GetParent on a path with a
            // trailing separator returns that same folder rather than its parent.
            return Directory.GetParent(DirectoryPathEndSeparator.TrimEnd(new ProductPaths().GetDirectoryPath(ProductPathSymbolicName.INSTALLDIR))).FullName + Path.DirectorySeparatorChar;
        }


        public string GetDataDir_Parent_Update_ProductName_Dir()
        {
            return Path.Combine(GetDataDir_Parent_Dir(), "Update", Branding.ProductName_WithoutCompany) + Path.DirectorySeparatorChar;
        }
    }
}
