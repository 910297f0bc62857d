using System.IO;
using BrandingNS;

namespace Configuration.Store
{
    /// <summary>
    /// One product file in the data folder, named by its symbolic name.
    /// </summary>
    public class StoreInDataDir
    {
        readonly ProductPathSymbolicName productPathSymbolicName;

        public StoreInDataDir(ProductPathSymbolicName productPathSymbolicName)
        {
            this.productPathSymbolicName = productPathSymbolicName;
        }

        /// <summary>
        /// The whole text of the file; empty when the file is absent.
        /// </summary>
        public string ReadString()
        {
            string filePath = new ProductPaths().GetFilePath(productPathSymbolicName);
            return File.Exists(filePath) ? File.ReadAllText(filePath) : string.Empty;
        }
    }
}
