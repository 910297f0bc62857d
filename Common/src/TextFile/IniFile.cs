/*
 * Reads key=value settings from an override file and uses them to replace default values. Each
 * IniFile reads its file once, on the first Read that finds content, and answers later reads from
 * that cache. Improve and ImproveBoolean apply a non-empty file value over the given default. The
 * key names and the override file path are kept in two small classes.
 */
using System;
using System.IO;
using BrandingNS;

namespace Common.TextFile
{
    public class IniFile
    {
        readonly string filePath;
        string fileContent;

        /// <summary>
        /// The file need not exist; a missing file just means there are no overrides.
        /// </summary>
        public IniFile(string filePath)
        {
            this.filePath = filePath;
        }

        public string Read(string keyName)
        {
            string result = string.Empty;

            // Existence is checked on each call, before the cache is used.
            if (!File.Exists(filePath))
            {
                return result;
            }

            // Content is cached after the first read and never refreshed, so later edits to the
            // file are not seen by this instance. An empty file is read again each time.
            if (string.IsNullOrEmpty(fileContent))
            {
                fileContent = File.ReadAllText(filePath);
            }

            // The value runs to the next line break, or to the end of the file when the last line
            // has none. Example: "\r\nAutoupdate_Channel=beta\r\n" gives "beta".
            // The line break put before the text lets a key on the first line be found too.
            result = new String.ExtractorFromString().GetStringBetween(Environment.NewLine + fileContent, Environment.NewLine + keyName + "=", Environment.NewLine, true);
            return result;
        }

        /// <summary>
        /// A non-empty file value replaces initialValue; a missing key or an empty value keeps it.
        /// </summary>
        public string Improve(string keyName, string initialValue)
        {
            string result = initialValue;

            string fileOverride = Read(keyName);
            if (!string.IsNullOrEmpty(fileOverride))
            {
                result = fileOverride;
            }

            return result;
        }

        public bool ImproveBoolean(string keyName, bool initialValue)
        {
            bool result = initialValue;

            string fileOverride = Read(keyName);
            if (!string.IsNullOrEmpty(fileOverride))
            {
                // Only "true", in any case, gives true. Any other non-empty value, such as "yes"
                // or "1", gives false.
                result = string.Equals(fileOverride, true.ToString(), StringComparison.InvariantCultureIgnoreCase);
            }

            return result;
        }
    }

    public class IniFilePath
    {
        /// <summary>
        /// Computed once, when IniFilePath is first used.
        /// </summary>
        public static readonly string ProductOverrideIni = new ExoticFiles().GetProductOverrideIniFilePath();
    }

    /// <summary>
    /// Key names as they must appear before '=' at the start of a line. Matching is ordinal, so
    /// case and spacing must agree.
    /// </summary>
    public class IniFile_Key
    {
        public const string Autoupdate_NewInstallerKitName = "Autoupdate_NewInstallerKitName";
        public const string Autoupdate_BaseUri = "Autoupdate_BaseUri";
        public const string Autoupdate_Token = "Autoupdate_Token";
        public const string Autoupdate_ResponseJson = "Autoupdate_ResponseJson";
        public const string Autoupdate_Channel = "Autoupdate_Channel";
        public const string Autoupdate_ProductVersionOnQuadaviaServer = "Autoupdate_ProductVersionOnQuadaviaServer";

        public const string NonAutoupdate_BaseUri = "NonAutoupdate_BaseUri";
    }
}
