/*
 * Places the override INI file in the install folder's parent, with the short product name as a
 * prefix.
 */
using System.IO;

namespace BrandingNS
{
    public class ExoticFiles
    {
        public string GetProductOverrideIniFilePath()
        {
            return Path.Combine(new ExoticDirectories().GetInstallDir_Parent_Dir(), Branding.ProductName_TwoLetterShort + "ProductOverride.ini");
        }
    }
}
