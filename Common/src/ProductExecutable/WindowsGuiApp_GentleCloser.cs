/*
 * Asks every running process with a given executable name to close its main window, as a user
 * closing it would, without waiting for it to end or forcing termination.
 */
using System;
using System.IO;
using Logging.Api;

namespace Common.ProductExecutable
{
    public class WindowsGuiApp_GentleCloser
    {
        public void TryCloseApp(string process_FileName)
        {
            try
            {
                // GetProcessesByName takes the name without its extension, so "app.exe" becomes
                // "app".
                System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName(Path.GetFileNameWithoutExtension(process_FileName));
                foreach (System.Diagnostics.Process process in processes)
                {
                    Logger.Information($"Closing process {process.Id}.");
                    // CloseMainWindow returns false when the process has no main window or that
                    // window is disabled. Close only releases this handle and does not end the
                    // process.
                    bool closed = process.CloseMainWindow();
                    process.Close();
                    Logger.Information($"Done closing process. Result of close {closed}.");
                }
            }
            catch (Exception e)
            {
                // Any exception is logged, not thrown, but it ends the loop for the remaining
                // processes.
                Logger.Error(e);
            }
        }

        static readonly ILogger Logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
