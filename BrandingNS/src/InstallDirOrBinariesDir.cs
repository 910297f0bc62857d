/*
 * Chooses which folder counts as the install folder. When the current process is rundll32,
 * powershell or the installer handler, it uses the fixed folder under Program Files. In every
 * other case it uses the folder of this module. The process name is read once and kept in a static
 * field for the rest of the process's life.
 */
using Logging.Shared;
using System;
using System.IO;

namespace BrandingNS 
{
    class InstallDirOrBinariesDir
    {
        public string GetInstallDirOrBinariesDir()
        {
            if (ShouldPreferInstallDir())
            {
                return GetInstallDir_InProgramFiles();
            }
            else
            {
                return GetBinariesDir();
            }
        }


        public string GetInstallDir_InProgramFiles()
        {
            var parentDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "QuadaVia");
            return Path.Combine(parentDir, Branding.ProductName_WithoutCompany) + Path.DirectorySeparatorChar;
        }


        public bool ShouldPreferInstallDir()
        {
           // Process.ProcessName has no extension, so the handler's file name is compared without
           // its extension, and every comparison ignores case.
           return CurrentProcessName_Cached.Get().Equals("rundll32", StringComparison.OrdinalIgnoreCase)
                || CurrentProcessName_Cached.Get().Equals("powershell", StringComparison.OrdinalIgnoreCase)
                || CurrentProcessName_Cached.Get().Equals(Path.GetFileNameWithoutExtension(ProductFileName.InstallerHandlerExe), StringComparison.OrdinalIgnoreCase);
        }


        public string GetBinariesDir()
        {
            return new DirectoryOfThisModule().GetDirectoryOfThisModule();
        }
    }




    class CurrentProcessName_Cached
    {
        /// <summary>
        /// Null means the name has not been read yet.
        /// </summary>
        static string currentProcessName = null;

        internal static string Get()
        {
            if (currentProcessName == null)
            {
                // The Process object is disposed straight after the read, so only the name string
                // is kept.
                using (var localProcess = System.Diagnostics.Process.GetCurrentProcess())
                {
                    currentProcessName = localProcess.ProcessName;
                }
            }

            return currentProcessName;
        }
    }
}
