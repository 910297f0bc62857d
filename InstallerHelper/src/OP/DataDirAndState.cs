/*
 * Saves the licence file from the data directory into a backup directory before uninstall and
 * later restores it from there. BeforeUninstall_BackupState empties and recreates the backup
 * directory, then copies the file in; CopyFromDataBackupDirToDataDir copies it back while the
 * backup directory exists; DeleteDataBakDir removes the backup. Every method resolves the backup
 * path again through ExoticDirectories, so no state is kept between calls, and the expected order
 * is backup, then restore, then delete.
 */
using BrandingNS;
using Common.FileSystem;
using Logging.Api;
using System.IO;
using System.Reflection;

namespace InstallerHelper.OP
{
    /// <summary>
    ///     Backs up DataDir contents before uninstall and copies them back to DataDir.
    /// </summary>
    /// <remarks>
    ///     Folder and file names could be constants, personalization, configuration values... They are not.
    /// </remarks>
    internal class DataDirAndState
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void BeforeUninstall_BackupState()
        {
            string backupDirPath = new ExoticDirectories().GetDataDir_Backup_Dir();

            BestEffortFileManagement bestEffortFileManagement = new BestEffortFileManagement();
            // Emptying the backup directory first keeps files from an earlier backup from being
            // restored as if they were current.
            bestEffortFileManagement.TryDeleteDirectoryRecursive(backupDirPath, 10);

            // Recreates the folder the delete just removed; if the delete left it in place, this
            // call does nothing.
            Directory.CreateDirectory(backupDirPath);
            // Copy only what is needed for the new version install.
            CopyFromDataDirToDataBackupDir_OneFile(ProductPathSymbolicName.DATADIR_licenseDOTtxt);

            // Logged as copied even when the licence file was absent or the copy failed.
            Logger.Debug($"<< Copied files from <DataDir> to '{backupDirPath}'.");
        }

        public void DeleteDataBakDir()
        {
            string dataDirBakDir = new ExoticDirectories().GetDataDir_Backup_Dir();
            // With no backup directory there is nothing to delete, so the helper is not called.
            if (Directory.Exists(dataDirBakDir))
            {
                BestEffortFileManagement bestEffortFileManagement = new BestEffortFileManagement();
                bestEffortFileManagement.TryDeleteDirectoryRecursive(dataDirBakDir, 10);
            }
        }

        public void CopyFromDataBackupDirToDataDir()
        {
            Logger.Debug(">>");

            string dataDirBakDir = new ExoticDirectories().GetDataDir_Backup_Dir();
            // Copies back the file that BeforeUninstall_BackupState saved.
            if (Directory.Exists(dataDirBakDir))
            {
                CopyFromDataBackupDirToDataDir_OneFile(ProductPathSymbolicName.DATADIR_licenseDOTtxt);
                Logger.Debug($"Copied files from '{dataDirBakDir}' to <DataDir>.");
            }

            Logger.Debug("<<");
        }

        private void CopyFromDataDirToDataBackupDir_OneFile(ProductPathSymbolicName productPathSymbolicName)
        {
            string dataDirBakDir = new ExoticDirectories().GetDataDir_Backup_Dir();

            ProductPaths productPaths = new ProductPaths();

            string productPath = productPaths.GetFilePath(productPathSymbolicName);
            if (File.Exists(productPath))
            {
                // Copy file to <DataBak>.
                Logger.Information($"File '{productPath}' exists.");
                BestEffortFileManagement bestEffortFileManagement = new BestEffortFileManagement();
                // Only the file name is kept, so the backup directory is flat; the restore method
                // builds the same backup path from the same symbolic name.
                bestEffortFileManagement.TryCopyFile(productPath, Path.Combine(dataDirBakDir, Path.GetFileName(productPath)));
            }
        }

        private void CopyFromDataBackupDirToDataDir_OneFile(ProductPathSymbolicName productPathSymbolicName)
        {
            string dataDirBakDir = new ExoticDirectories().GetDataDir_Backup_Dir();

            ProductPaths productPaths = new ProductPaths();

            string productPath = productPaths.GetFilePath(productPathSymbolicName);

            // Mirrors the naming used when backing up: the backup directory joined with the data
            // file's name.
            string productPathInBakDir = Path.Combine(dataDirBakDir, Path.GetFileName(productPath));
            if (File.Exists(productPathInBakDir))
            {
                // Copy file to <DataDir>.
                Logger.Information($"File '{productPathInBakDir}' exists.");

                string targetDir = Path.GetDirectoryName(productPath);
                // The data file's folder may be absent at restore time; without it the copy would
                // have no target folder.
                if (!Directory.Exists(targetDir))
                {
                    Directory.CreateDirectory(targetDir);
                }

                BestEffortFileManagement bestEffortFileManagement = new BestEffortFileManagement();
                bestEffortFileManagement.TryCopyFile(
                    productPathInBakDir, productPath);
            }
        }
    }
}
