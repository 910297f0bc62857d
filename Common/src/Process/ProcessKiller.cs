using System.IO;
using Logging.Api;

namespace Common.Process
{
    public class ProcessExistsComputer
    {
        /// <summary>
        /// By image name, e.g. "app.exe"; the extension is not part of a process name.
        /// </summary>
        public bool ExistsProcess(string process_FileName)
        {
            System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName(Path.GetFileNameWithoutExtension(process_FileName));
            foreach (System.Diagnostics.Process process in processes)
            {
                process.Dispose();
            }

            Logger.Debug($"<< '{process_FileName}' result {processes.Length > 0}");

            return processes.Length > 0;
        }

        static readonly ILogger Logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }

    public class ProcessKiller
    {
        /// <summary>
        /// Ends every process of that image name together with its child processes.
        /// </summary>
        public void KillProcessTree_UsingTaskkillexe(string process_FileName)
        {
            new CommandLineProcessStarter().RunCommandLineStartingWithCmdexe($"cmd.exe /c taskkill /F /T /IM \"{process_FileName}\"");
        }
    }
}
