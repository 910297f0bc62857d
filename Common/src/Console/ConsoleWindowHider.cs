using System;
using Logging.Api;
using Pinvoke;

namespace Common.Console
{
    /// <summary>
    /// Hides this process's console window without ending the process or detaching its console.
    /// </summary>
    public class ConsoleWindowHider
    {
        const int SW_HIDE = 0;

        /// <summary>
        /// A process without a console window is left as it is.
        /// </summary>
        public void HideConsoleWindow()
        {
            IntPtr consoleWindow = Kernel32Dll.NativeMethods.GetConsoleWindow();
            // GetConsoleWindow gives zero when the process has no console, and ShowWindow must not
            // get a zero handle.
            if (consoleWindow != IntPtr.Zero)
            {
                User32Dll.NativeMethods.ShowWindow(consoleWindow, SW_HIDE);
            }

            // Logs even when no window was found, so a zero handle shows in the log as 0.
            Logger.Debug($"<< console window {consoleWindow}");
        }

        static readonly ILogger Logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
