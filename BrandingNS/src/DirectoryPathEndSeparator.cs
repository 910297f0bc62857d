using System;
using System.IO;

namespace BrandingNS 
{
    /// <summary>
    /// Trims both separator kinds so paths written with either slash are handled.
    /// </summary>
    public class DirectoryPathEndSeparator
    {
        // Call when you need to trim a directory path.
        public static string TrimEnd(string directoryPath)
        {
            return directoryPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }
    }
}
