using BrandingNS;
using CallHome;
using Common.FileSystem;
using Common.ProductExecutable;
using Configuration.Store;
using Logging.Api;
using System.Reflection;

namespace InstallerHelper.OP
{
    // @role: DRY. Single Responsibility Principle. Cohesion.
    // @cohesion: Re SRP, cohesion. Less noise when Uninstall somewhere is called.
    internal class ProductUninstallOP
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void ActionForCommandLineUninstall()
        {
            Logger.Debug(">>");

            // If the uninstall steps take longer than 300000 ms (five minutes), the watchdog
            // presumably ends the process; Stop is reached only when every step returns.
            using (Watchdog_SelfKiller watchdogSelfKiller =
                new Watchdog_SelfKiller(300000))
            {
                watchdogSelfKiller.Start();

                // Backup DataDir (Data, Persistent) state. Backup <DataDir>.
                new DataDirAndState().BeforeUninstall_BackupState();

                // Processes are stopped before deleting so their files are not locked.
                StopProcesses();

                RemoveLicense();

                BestEffortFileManagement bestEffortFileManagement = new BestEffortFileManagement();
                bestEffortFileManagement.TryDeleteDirectoryRecursive(
                    new ProductPaths().GetDirectoryPath(ProductPathSymbolicName.INSTALLDIR), 10);

                watchdogSelfKiller.Stop();
            }

            Logger.Debug("<<");
        }

        private void RemoveLicense()
        {
            // The licence file's content is the licence key to release.
            string licenseKey = new StoreInDataDir(ProductPathSymbolicName.DATADIR_licenseDOTtxt).ReadString();

            // A failed licence release is only logged; uninstall continues.
            if (!new CallHomeManager(licenseKey).RemoveLicense())
            {
                Logger.Information("Uninstall web call failed.");
            }
        }

        public void StopProcesses()
        {
            Logger.Debug(">>");

            new TroubleshooterCaller().StopProcesses();

            Logger.Debug("<<");
        }

        /// <summary>
        /// Used mainly before installing the new product version to unlock its installation files, so that Overwrite installation
        /// can be performed.
        /// </summary>
        /// <returns>Minimal value 0</returns>
        public int ActionForCommandLineStopProductProcesses()
        {
            Logger.Debug(">>");

            // Never changed, so the result is always 0 whatever StopProcesses did.
            int processesStopped = 0;

            new TroubleshooterCaller().StopProcesses();

            Logger.Debug("<<");

            return processesStopped;
        }
    }
}
