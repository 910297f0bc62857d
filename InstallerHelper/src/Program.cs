/*
 * Entry point of the installer helper. Main hides the console unless asked not to, logs the
 * command line with secrets masked and runs exactly one action chosen from the arguments. The exit
 * code is 1 when anything throws before Run returns. Otherwise it is the value Run produces: 0 for
 * no arguments or uninstall, or the stop-processes result.
 */
using System;
using System.Reflection;
using DotNetExt.Exception;
using InstallerHelper.OP;
using Logging.Api;
using Logging.OP;

namespace InstallerHelper
{
    internal class Program
    {
        #region private - constants - logging

        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion


        #region private - methods - Main(1/1)

        [STAThread]
        private static Int32 Main()
        {
            // Starts at the failure code, so any exception before Run returns leaves 1 as the exit
            // code.
            Int32 result = 1;

            try
            {
                String commandLineForLogging = String.Empty;

                try
                {
                    Logger.Debug(">>");

                    // Checked on the raw command line before any parsing.
                    if (Environment.CommandLine.Contains("--AllowConsoleWindow") == false)
                    {
                        new Common.Console.ConsoleWindowHider().HideConsoleWindow();
                    }

                    CommandLineOfProgram commandLine = new CommandLineOfProgram(Environment.CommandLine);
                    // Assigned before Run so the closing log line can still show the masked
                    // command line if Run throws.
                    commandLineForLogging = commandLine.GetCommandLineForLogging();

                    Logger.Information($"'{commandLineForLogging}'");

                    result = new Program().Run();
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);

                    Logger.Error("Unhandled exception.", exception);
                }

                // The surrounding outer catch is empty, so an exception from logging here cannot
                // change the exit code.
                Logger.Information($"<< '{commandLineForLogging}' result {result}");
            }
            catch (Exception)
            {
            }

            return result;
        }

        #endregion


        #region private - methods - Run(1/1)

        private Int32 Run()
        {
            Int32 result = 0;

            // Registered at the start of Run, so later assembly loads in this process go through
            // the handler.
            AppDomain.CurrentDomain.AssemblyResolve += Common.AssemblyBindingRedirect.AssemblyBindingRedirect.CurrentDomain_AssemblyResolve;

            CommandLineOfProgram commandLine = new CommandLineOfProgram(Environment.CommandLine);

            // Checked first, so a start without arguments does nothing and returns 0.
            if (commandLine.HasZeroArguments())
            {
                // Most likely the user has started this process by double clicking in the file manager.
                // Then we are not going to support running this process without command line arguments.
                Logger.Information("The program command line has zero arguments. Possible reason: the user has started this process by double clicking in the file manager. We do not support running this process without command line arguments.");
            }
            else if (Environment.CommandLine.Contains("--StopProductProcesses"))
            {
                // Checked before uninstall, so a command line with both options only stops
                // processes.
                result = new ProductUninstallOP().ActionForCommandLineStopProductProcesses();
            }
            else if (commandLine.Is_Uninstall())
            {
                // The return value is ignored; an uninstall that does not throw exits with 0.
                new ProductUninstallOP().ActionForCommandLineUninstall();
            }

            Logger.Information($"<< {result}");

            return result;
        }

        #endregion
    }
}
