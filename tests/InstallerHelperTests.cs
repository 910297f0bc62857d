using System;
using System.Diagnostics;
using System.IO;
using BrandingNS;
using InstallerHelper.OP;
using Xunit;

namespace Tests
{
    [Collection("StandIns")]
    public class InstallerHelperProgramTests : IDisposable
    {
        /// <summary>
        /// These are the real data-folder paths, so Dispose must remove what the tests put there.
        /// </summary>
        static readonly string LicenceFile = new ProductPaths().GetFilePath(ProductPathSymbolicName.DATADIR_licenseDOTtxt);
        static readonly string BackupDir = new ExoticDirectories().GetDataDir_Backup_Dir();

        readonly StandIns standIns;
        /// <summary>
        /// A new folder for each test instance keeps copies from colliding.
        /// </summary>
        readonly string scratchDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        readonly string installDir;

        public InstallerHelperProgramTests(StandIns standIns)
        {
            this.standIns = standIns;
            installDir = Path.Combine(scratchDir, "InstallerHelper");
        }

        public void Dispose()
        {
            if (Directory.Exists(scratchDir))
            {
                Directory.Delete(scratchDir, true);
            }
            // Removes the licence and backup before checking whether the data folder is empty.
            File.Delete(LicenceFile);
            if (Directory.Exists(BackupDir))
            {
                Directory.Delete(BackupDir, true);
            }
            DataFolder.DeleteIfEmpty();
        }

        /// <summary>
        /// Starts InstallerHelper as the README says: a scratch copy of its build folder with the
        /// troubleshooter stand-in beside it, and the product override ini in the folder above.
        /// </summary>
        (int ExitStatus, string Log) Run(string arguments)
        {
            // The configuration is the folder above the test binaries. For example,
            // bin/Debug/net48/ gives Debug.
            string configuration = Path.GetFileName(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)));
            // InstallerHelper's build output for the same configuration, for net48.
            string buildDir = Path.Combine(StandIns.RepositoryDir, "InstallerHelper", "bin", configuration, "net48");
            Directory.CreateDirectory(installDir);
            foreach (string filePath in Directory.GetFiles(buildDir))
            {
                File.Copy(filePath, Path.Combine(installDir, Path.GetFileName(filePath)));
            }
            File.Copy(Path.Combine(StandIns.StubsDir, "bptroubleshooter.exe"), Path.Combine(installDir, "bptroubleshooter.exe"));
            // The ini goes in the folder above installDir.
            standIns.WriteProductOverrideIni(Path.Combine(scratchDir, "bpProductOverride.ini"));

            // Started before the process, so all of its log text is captured.
            LogWatch log = new LogWatch("InstallerHelper");
            // Runs the net48 build under mono and waits with no timeout.
            using (Process process = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(installDir, "InstallerHelper.exe")}\" {arguments}") { UseShellExecute = false }))
            {
                process.WaitForExit();
                return (process.ExitCode, log.NewText());
            }
        }

        [Fact]
        public void Uninstall_BacksUpLicence_StopsProcesses_TriesToReleaseLicence_DeletesInstallFolder()
        {
            Directory.CreateDirectory(DataFolder.DirectoryPath);
            File.WriteAllText(LicenceFile, "KEY-1");

            var run = Run("--Uninstall");

            Assert.Equal(0, run.ExitStatus);
            Assert.Equal("KEY-1", File.ReadAllText(Path.Combine(BackupDir, "license.txt")));
            Assert.Contains("troubleshooter options: --StopProcesses", run.Log);
            // The licence release call gets a 404, and uninstall still ends with exit status 0.
            Assert.Contains("(404) Not Found", run.Log);
            Assert.Contains("Uninstall web call failed.", run.Log);
            // The program removes its own install folder.
            Assert.False(Directory.Exists(installDir));
        }

        [Fact]
        public void BackedUpLicence_IsCopiedBackToDataFolder()
        {
            Directory.CreateDirectory(DataFolder.DirectoryPath);
            File.WriteAllText(LicenceFile, "KEY-2");
            DataDirAndState dataDirAndState = new DataDirAndState();
            // Backup copies the licence into the .bak folder. Deleting the original shows that the
            // restore puts it back.
            dataDirAndState.BeforeUninstall_BackupState();
            File.Delete(LicenceFile);

            dataDirAndState.CopyFromDataBackupDirToDataDir();

            Assert.Equal("KEY-2", File.ReadAllText(LicenceFile));
        }

        [Fact]
        public void StopProductProcesses_RunsTroubleshooter()
        {
            var run = Run("--StopProductProcesses");

            Assert.Equal(0, run.ExitStatus);
            Assert.Contains("troubleshooter options: --StopProcesses", run.Log);
            // This option leaves the install folder in place.
            Assert.True(File.Exists(Path.Combine(installDir, "InstallerHelper.exe")));
        }

        [Fact]
        public void NoOptions_LogsZeroArguments_AndHidesConsoleWindow()
        {
            var run = Run(string.Empty);

            Assert.Equal(0, run.ExitStatus);
            Assert.Contains("The program command line has zero arguments.", run.Log);
            // Without --AllowConsoleWindow the hider runs and logs under its class name.
            Assert.Contains("Common.Console.ConsoleWindowHider", run.Log);
        }

        [Fact]
        public void SecretValuesAreMaskedInLog_AndAllowConsoleWindowKeepsWindow()
        {
            var run = Run("--AllowConsoleWindow --LicenseString '\"secret1\"' --ApiToken '\"secret2\"' --WindowsService_Data1 '\"secret3\"'");

            Assert.Equal(0, run.ExitStatus);
            // The values of these three options appear as "***", and no part of them reaches the
            // log.
            Assert.Contains("--LicenseString \"***\" --ApiToken \"***\" --WindowsService_Data1 \"***\"", run.Log);
            Assert.DoesNotContain("secret", run.Log);
            Assert.DoesNotContain("ConsoleWindowHider", run.Log);
        }
    }
}
