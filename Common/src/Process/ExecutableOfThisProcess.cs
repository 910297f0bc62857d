/*
 * Finds the full path and directory of the running executable, and formats directory paths so that
 * they end with the platform's directory separator.
 */
namespace Common.Process
{
    public class ExecutableOfThisProcess
    {
        public string GetFullPathOfExecutableOfThisProcess()
        {
            return System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
        }

        public string GetDirectoryOfExecutableOfThisProcess()
        {
            string exe = GetFullPathOfExecutableOfThisProcess();
            return new DirectoryNameWithEndingSeparator().Path_GetDirectoryNameWithEndingSeparator(exe);
        }
    }

    public class DirectoryNameWithEndingSeparator
    {
        /// <summary>
        /// E.g. "C:\app\tool.exe" gives "C:\app\".
        /// </summary>
        public string Path_GetDirectoryNameWithEndingSeparator(string path)
        {
            return System.IO.Path.GetDirectoryName(path) + System.IO.Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Adds a separator only when it is missing: "C:\app" becomes "C:\app\", and "C:\app\" is
        /// returned unchanged.
        /// </summary>
        public string DirectoryName_EnsureHasEndingSeparator(string directory)
        {
            if (directory.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                return directory;
            }

            return directory + System.IO.Path.DirectorySeparatorChar;
        }
    }
}
