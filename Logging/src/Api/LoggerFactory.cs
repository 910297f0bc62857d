using System;
using System.IO;
using BrandingNS;

namespace Logging.Api
{
    public static class LoggerFactory
    {
        public static ILogger GetLogger(Type type)
        {
            return new FileLogger(type);
        }
    }

    /// <summary>
    /// Appends one line per call to "&lt;process name&gt;.log" in the logs folder beside the product data
    /// folder. Logging never throws: a line that cannot be written is lost.
    /// </summary>
    class FileLogger : ILogger
    {
        static readonly object FileLock = new object();
        static string logFilePath;
        readonly Type type;

        public FileLogger(Type type)
        {
            this.type = type;
        }

        public void Debug(string message) => Write("DEBUG", message, null);

        public void Information(string message) => Write("INFO", message, null);

        public void Error(string message) => Write("ERROR", message, null);

        public void Error(Exception exception) => Write("ERROR", string.Empty, exception);

        public void Error(string message, Exception exception) => Write("ERROR", message, exception);

        void Write(string level, string message, Exception exception)
        {
            try
            {
                string line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {type.FullName} {message}" +
                    (exception != null ? " " + exception : string.Empty) + Environment.NewLine;
                lock (FileLock)
                {
                    // Found once: the program's files may be gone later, as after an uninstall.
                    if (logFilePath == null)
                    {
                        string logsDir = new ExoticDirectories().GetDataDir_Parent_LogsDir();
                        Directory.CreateDirectory(logsDir);
                        using (var process = System.Diagnostics.Process.GetCurrentProcess())
                        {
                            logFilePath = Path.Combine(logsDir, process.ProcessName + ".log");
                        }
                    }

                    File.AppendAllText(logFilePath, line);
                }
            }
            catch
            {
            }
        }
    }
}
