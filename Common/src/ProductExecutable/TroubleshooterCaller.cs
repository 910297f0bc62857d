/*
 * Runs a troubleshooter executable in the same directory as this module, through cmd.exe with
 * command-line switches. Disabling the verbose log is started and not waited for. Enabling verbose
 * logging and stopping processes run to completion and block the caller. None of them looks at the
 * exit status beyond the starter's own logging.
 */
using System.IO;
using Common.Process;
using Logging.Shared;

namespace Common.ProductExecutable
{
    public class TroubleshooterCaller
    {
        public void DisableVerboseLog_IfTimeIntervalHasPassed()
        {
            string troubleshooterExe = GetPathOfTroubleshooterExe();
            // The path is quoted since the module directory may contain spaces.
            string commandLineStartingWithCmdexe = $"cmd.exe /c \"{troubleshooterExe}\" --DisableVerboseLog --IfTimeIntervalHasPassed";
            new CommandLineProcessStarter().StartCommandLineStartingWithCmdexe(commandLineStartingWithCmdexe);
        }

        public string GetPathOfTroubleshooterExe()
        {
            string dir = new DirectoryOfThisModule().GetDirectoryOfThisModule();
            return Path.Combine(dir, "bptroubleshooter.exe");
        }

        public void EnableVerboseLog(bool doNotRestart = false)
        {
            string troubleshooterExe = GetPathOfTroubleshooterExe();
            // When doNotRestart is true, --DoNotRestart is appended after --EnableVerboseLog.
            string doNotRestartString = doNotRestart ? " --DoNotRestart" : string.Empty;
            string commandLineStartingWithCmdexe = $"cmd.exe /c \"{troubleshooterExe}\" --EnableVerboseLog{doNotRestartString}";
            new CommandLineProcessStarter().RunCommandLineStartingWithCmdexe(commandLineStartingWithCmdexe);
        }

        public void StopProcesses()
        {
            string troubleshooterExe = GetPathOfTroubleshooterExe();
            string commandLineStartingWithCmdexe = $"cmd.exe /c \"{troubleshooterExe}\" --StopProcesses";
            new CommandLineProcessStarter().RunCommandLineStartingWithCmdexe(commandLineStartingWithCmdexe);
        }
    }
}
