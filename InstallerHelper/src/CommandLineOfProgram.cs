/*
 * Answers questions about the installer's command line by searching the raw text given to the
 * constructor for fixed option markers, not by tokenizing it. Flag checks are plain substring
 * tests. Value getters take the text between an option's opening marker and the next double quote,
 * and most of them map a lone "_" to an empty string. Program builds one instance for logging with
 * secrets masked and another to pick the action to run.
 */
using System;

namespace InstallerHelper
{
    internal class CommandLineOfProgram
    {
        #region private - fields

        /// <summary>
        /// Raw command-line text, usually Environment.CommandLine including the program path; every
        /// query except HasZeroArguments searches it.
        /// </summary>
        readonly String commandLine;

        #endregion


        #region public - constructors

        public CommandLineOfProgram(String commandLine)
        {
            this.commandLine = commandLine;
        }

        #endregion


        #region public - methods

        public String GetCommandLineForLogging()
        {
            String commandLineForLogging = commandLine;
            // Each option whose value must not reach the log is passed with its opening marker,
            // the closing quote and "***". The calls are chained so each one works on the previous
            // result.
            commandLineForLogging = new Common.String.StringReplacer().ReplaceStringBetween(commandLineForLogging, "--WindowsService_Data1 \"", "\"", "***", true);
            commandLineForLogging = new Common.String.StringReplacer().ReplaceStringBetween(commandLineForLogging, "--ApiToken \"", "\"", "***", true);
            commandLineForLogging = new Common.String.StringReplacer().ReplaceStringBetween(commandLineForLogging, "--LicenseString \"", "\"", "***", true);

            return commandLineForLogging;
        }

        public Boolean Is_ProductUpgrade()
        {
            return commandLine.Contains("--ProductUpgrade \"1\"");
        }

        public String Get_ApiToken()
        {
            // A value written as "_" comes back as an empty string, as with the other
            // ReplaceUnderscoreWithBlank getters below.
            return ReplaceUnderscoreWithBlank(new Common.String.ExtractorFromString().GetStringBetween(commandLine, "--ApiToken \"", "\"", true));
        }

        public Boolean Is_Install()
        {
            return commandLine.Contains("/install");
        }

        public String GetLicenseString()
        {
            return ReplaceUnderscoreWithBlank(new Common.String.ExtractorFromString().GetStringBetween(commandLine, "--LicenseString \"", "\"", true));
        }

        public String GetProxyServer()
        {
            return ReplaceUnderscoreWithBlank(new Common.String.ExtractorFromString().GetStringBetween(commandLine, "--ProxyServer \"", "\"", true));
        }

        public String Get_UILevelAsString()
        {
            // Returned as raw text; nothing here parses or checks it as a number.
            return ReplaceUnderscoreWithBlank(new Common.String.ExtractorFromString().GetStringBetween(commandLine, "--UILevel \"", "\"", true));
        }

        public bool IsSilent()
        {
            // Full GUI wins: "--ProductUpgrade \"1\" --IsUILevelFullGui \"1\"" gives false even
            // though an upgrade alone would give true.
            if (Is_IsUILevelFullGui())
            {
                return false;
            }

            return Is_ProductUpgrade() || commandLine.Contains("--IsSilent");
        }

        public Boolean Is_IsUILevelFullGui()
        {
            return commandLine.Contains("--IsUILevelFullGui \"1\"");
        }

        public Boolean Is_DeleteConfiguration()
        {
            return commandLine.Contains("--DeleteConfiguration \"1\"");
        }

        public Boolean IsValidCommandLineForInstall()
        {
            // "/install" alone is not enough; it must come with an upgrade flag or a full-GUI flag
            // whose value is exactly "1".
            return
                Is_Install() &&
                (
                    Is_ProductUpgrade() ||
                    Is_IsUILevelFullGui()
                );
        }

        public String GetUserNameWithoutDomain()
        {
            // Unlike the other getters, a "_" value is returned unchanged.
            return new Common.String.ExtractorFromString().GetStringBetween(commandLine, "--UserNameWithoutDomain \"", "\"", true);
        }

        public Boolean Contains(String value)
        {
            return commandLine.Contains(value);
        }

        public Boolean Is_Uninstall()
        {
            return commandLine.Contains("--Uninstall");
        }

        public Boolean Is_StopService()
        {
            return commandLine.Contains("--StopService");
        }

        public Boolean Is_DeleteConfig()
        {
            // Substring match, so "--DeleteConfiguration \"1\"" also makes this true.
            return commandLine.Contains("--DeleteConfig");
        }

        public Boolean HasZeroArguments()
        {
            // Ignores the stored text and asks the runtime. Element 0 is the program itself, so a
            // length of 1 means no arguments were given.
            return Environment.GetCommandLineArgs().Length <= 1;
        }

        #endregion


        #region private - methods

        private String ReplaceUnderscoreWithBlank(String text)
        {
            // Only a value that is exactly "_" becomes empty; "_x" or " _" pass through unchanged.
            if (text == "_")
            {
                return String.Empty;
            }

            return text;
        }

        #endregion
    }
}
