using System;
using System.IO;
using BrandingNS;
using Logging.Shared;
using Xunit;

namespace Tests
{
    public class ProductPathsTests
    {
        static readonly char Separator = Path.DirectorySeparatorChar;
        /// <summary>
        /// Expected data folder: common application data, then company, then product, ending with a
        /// separator.
        /// </summary>
        static readonly string DataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Branding.CompanyName, Branding.ProductName_WithoutCompany) + Separator;
        static readonly string BinariesDir = new DirectoryOfThisModule().GetDirectoryOfThisModule();

        readonly ProductPaths productPaths = new ProductPaths();

        [Fact]
        public void SymbolicNames_GiveFoldersAndFiles()
        {
            // Folder paths end with a separator, so file names can be appended directly.
            Assert.Equal(DataDir, productPaths.GetDirectoryPath(ProductPathSymbolicName.DATADIR));
            Assert.Equal(DataDir + "Config" + Separator + "Files" + Separator + "Default" + Separator, productPaths.GetDirectoryPath(ProductPathSymbolicName.DATADIR_Config_Files_Default));
            Assert.Equal(DataDir + "General" + Separator + "scanningParameters.xml", productPaths.GetFilePath(ProductPathSymbolicName.DATADIR_General_scanningParametersDOTxml));
            // Install-folder files resolve against the folder of this module, not the data folder.
            Assert.Equal(BinariesDir + "data.bin", productPaths.GetFilePath(ProductPathSymbolicName.INSTALLDIR_dataDOTbin));
            Assert.Equal("license.txt", productPaths.GetFileName(ProductPathSymbolicName.DATADIR_licenseDOTtxt));
            Assert.Equal("DebugLogs", productPaths.GetDirectoryName(ProductPathSymbolicName.DATADIR_DebugLogs));
            Assert.Equal(Branding.ProductName_WithoutCompany, productPaths.GetDirectoryName(ProductPathSymbolicName.DATADIR));
            // Only the ending is checked, because the program files root depends on the platform.
            Assert.EndsWith(Branding.CompanyName + Separator + Branding.ProductName_WithoutCompany + Separator, productPaths.GetDirectoryPath(ProductPathSymbolicName.INSTALLDIRINPROGRAMFILES));
        }

        [Fact]
        public void FileGivenAsFolder_AndFolderGivenAsFile_AreRefused()
        {
            // Each getter accepts only names of its own kind. A file asked for as a folder, or the
            // reverse, throws ArgumentException.
            Assert.Throws<ArgumentException>(() => productPaths.GetDirectoryPath(ProductPathSymbolicName.DATADIR_licenseDOTtxt));
            Assert.Throws<ArgumentException>(() => productPaths.GetDirectoryName(ProductPathSymbolicName.DATADIR_proxyDOTtxt));
            Assert.Throws<ArgumentException>(() => productPaths.GetFilePath(ProductPathSymbolicName.DATADIR_Storage));
            Assert.Throws<ArgumentException>(() => productPaths.GetFileName(ProductPathSymbolicName.INSTALLDIR));
        }

        [Fact]
        public void ExoticDirectoriesAndFiles_SitBesideDataAndInstallFolders()
        {
            // The separator is trimmed first; otherwise GetDirectoryName would return the folder
            // itself instead of its parent.
            string companyDir = Path.GetDirectoryName(DataDir.TrimEnd(Separator)) + Separator;
            string installParentDir = Path.GetDirectoryName(BinariesDir.TrimEnd(Separator)) + Separator;
            ExoticDirectories exoticDirectories = new ExoticDirectories();

            // A program that is not a host process runs from the folder of its modules.
            Assert.Equal(BinariesDir, productPaths.GetDirectoryPath(ProductPathSymbolicName.INSTALLDIR));
            Assert.Equal(companyDir, exoticDirectories.GetDataDir_Parent_Dir());
            Assert.Equal(companyDir + "Logs" + Separator, exoticDirectories.GetDataDir_Parent_LogsDir());
            // The backup folder is a sibling named after the data folder plus .bak, with no ending
            // separator.
            Assert.Equal(DataDir.TrimEnd(Separator) + ".bak", exoticDirectories.GetDataDir_Backup_Dir());
            Assert.Equal(companyDir + "Update" + Separator + Branding.ProductName_WithoutCompany + Separator, exoticDirectories.GetDataDir_Parent_Update_ProductName_Dir());
            Assert.Equal(installParentDir, exoticDirectories.GetInstallDir_Parent_Dir());
            // The override ini sits in the folder above the install folder.
            Assert.Equal(installParentDir + "bpProductOverride.ini", new ExoticFiles().GetProductOverrideIniFilePath());
        }
    }
}
