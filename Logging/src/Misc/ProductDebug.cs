using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BrandingNS;
using Logging.Api;

namespace Logging.Misc
{
    /// <summary>
    /// Named debug switches, read from productdebug.xml in the product data folder, e.g.
    /// &lt;productdebug&gt;&lt;bpforcenoaddomaindetection&gt;true&lt;/bpforcenoaddomaindetection&gt;&lt;/productdebug&gt;.
    /// </summary>
    public class ProductDebug
    {
        static readonly ILogger Logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// No file, no element of that name, or any value but "true" in any letter case gives false.
        /// </summary>
        public bool GetBool(string name)
        {
            string filePath = Path.Combine(new ProductPaths().GetDirectoryPath(ProductPathSymbolicName.DATADIR), ProductFileName.ProductdebugXml);
            bool result = false;
            if (File.Exists(filePath))
            {
                result = XDocument.Load(filePath).Descendants(name)
                    .Any(element => string.Equals(element.Value.Trim(), bool.TrueString, StringComparison.OrdinalIgnoreCase));
            }

            Logger.Debug($"<< '{name}' result {result}");

            return result;
        }
    }
}
