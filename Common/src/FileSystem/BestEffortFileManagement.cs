using System;
using System.IO;
using Logging.Api;

namespace Common.FileSystem
{
    /// <summary>
    /// Failures are logged and never thrown, so a locked or missing file does not stop the caller.
    /// </summary>
    public class BestEffortFileManagement
    {
        /// <summary>
        /// Tries up to countOfAttempts times, 100 ms apart, since a file may be released shortly. A
        /// missing directory counts as deleted.
        /// </summary>
        public void TryDeleteDirectoryRecursive(string directoryPath, int countOfAttempts)
        {
            for (int attempt = 1; attempt <= countOfAttempts && Directory.Exists(directoryPath); attempt++)
            {
                try
                {
                    Directory.Delete(directoryPath, true);
                    Logger.Information($"Deleted directory '{directoryPath}'.");
                }
                catch (Exception exception)
                {
                    Logger.Error($"Attempt {attempt} of {countOfAttempts} to delete directory '{directoryPath}' failed.", exception);
                    System.Threading.Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Overwrites the target.
        /// </summary>
        public void TryCopyFile(string sourceFilePath, string targetFilePath)
        {
            try
            {
                File.Copy(sourceFilePath, targetFilePath, true);
                Logger.Information($"Copied file '{sourceFilePath}' to '{targetFilePath}'.");
            }
            catch (Exception exception)
            {
                Logger.Error($"Copying file '{sourceFilePath}' to '{targetFilePath}' failed.", exception);
            }
        }

        static readonly ILogger Logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
