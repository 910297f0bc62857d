using System.IO;

namespace Logging.Shared
{
    /// <summary>
    /// Lives in BrandingNS, which the logger needs, so the two do not reference each other.
    /// </summary>
    public class DirectoryOfThisModule
    {
        /// <summary>
        /// The folder of the assembly holding this class, with an ending separator.
        /// </summary>
        public string GetDirectoryOfThisModule()
        {
            return Path.GetDirectoryName(typeof(DirectoryOfThisModule).Assembly.Location) + Path.DirectorySeparatorChar;
        }
    }
}
