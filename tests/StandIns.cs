using System;
using System.Diagnostics;
using System.IO;
using BrandingNS;
using Common.TextFile;
using Xunit;

// The tests share the product's data folder, its logs and this process's PATH.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Lays out the stand-ins as the README says: stubs/ first on PATH, the licence stand-in
    /// running, and the product override ini pointing the product at it.
    /// </summary>
    public sealed class StandIns : IDisposable
    {
        public static readonly string RepositoryDir = FindRepositoryDir(AppDomain.CurrentDomain.BaseDirectory);
        public static readonly string StubsDir = Path.Combine(RepositoryDir, "stubs");

        readonly Process licenceService;
        readonly string licenceServiceUri;

        public StandIns()
        {
            Environment.SetEnvironmentVariable("PATH", StubsDir + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            licenceService = Process.Start(new ProcessStartInfo("python3", $"\"{Path.Combine(StubsDir, "licence_service.py")}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            licenceServiceUri = "http://127.0.0.1:" + licenceService.StandardOutput.ReadLine();
            WriteProductOverrideIni(IniFilePath.ProductOverrideIni);
        }

        public void WriteProductOverrideIni(string filePath)
        {
            File.WriteAllText(filePath, IniFile_Key.NonAutoupdate_BaseUri + "=" + licenceServiceUri + Environment.NewLine);
        }

        public void Dispose()
        {
            File.Delete(IniFilePath.ProductOverrideIni);
            licenceService.Kill();
            licenceService.WaitForExit();
        }

        static string FindRepositoryDir(string dir)
        {
            while (!File.Exists(Path.Combine(dir, "Solution.sln")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }

            return dir;
        }
    }

    [CollectionDefinition("StandIns")]
    public class StandInsCollection : ICollectionFixture<StandIns>
    {
    }

    public static class DataFolder
    {
        public static readonly string DirectoryPath = new ProductPaths().GetDirectoryPath(ProductPathSymbolicName.DATADIR);

        /// <summary>
        /// Removes the data folder a test made, once nothing is left in it.
        /// </summary>
        public static void DeleteIfEmpty()
        {
            if (Directory.Exists(DirectoryPath) && Directory.GetFileSystemEntries(DirectoryPath).Length == 0)
            {
                Directory.Delete(DirectoryPath);
            }
        }
    }

    /// <summary>
    /// What a process's log gains from the moment this is made.
    /// </summary>
    public class LogWatch
    {
        readonly string filePath;
        readonly long start;

        public LogWatch(string processName = null)
        {
            filePath = Path.Combine(new ExoticDirectories().GetDataDir_Parent_LogsDir(), (processName ?? Process.GetCurrentProcess().ProcessName) + ".log");
            start = File.Exists(filePath) ? new FileInfo(filePath).Length : 0;
        }

        public string NewText()
        {
            using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Seek(start, SeekOrigin.Begin);
                return new StreamReader(stream).ReadToEnd();
            }
        }
    }
}
