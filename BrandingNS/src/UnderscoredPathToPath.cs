/*
 * Appends underscore-separated segments to a base directory, one Path.Combine per segment, and
 * ends the result with a separator. For example, Config_Files under a base gives base, then
 * Config, then Files.
 */
using System;
using System.IO;

namespace BrandingNS
{
    class UnderscoredPathToPath
    {
        public string ConvertUnderscoredPathToPath(string directory, string remaining)
        {
            string result = directory;

            // An empty remaining string splits into one empty segment, and Path.Combine leaves the
            // base unchanged for it.
            string[] directoryPathComponents = remaining.Split('_');

            foreach (var directoryPathComponent in directoryPathComponents)
            {
                result = Path.Combine(result, directoryPathComponent);
            }

            return result + Path.DirectorySeparatorChar;
        }
    }
}
