/*
 * Runs commands through cmd.exe and collects their exit status and output. A command line
 * beginning with "cmd.exe /c", or batch text written to a temporary .bat file, goes through
 * StartCommandLineStartingWithCmdexe, which builds a hidden, non-shell ProcessStartInfo and, by
 * default, redirects stdout and stderr into two StringBuilders on the starter instance.
 * WaitForProcess then waits, reads those builders, closes the process and logs success or failure
 * by exit status. The options and the builders are instance fields that are reset on each start,
 * so pair each start with a WaitForProcess on the same instance before starting another. Helper
 * classes handle the cmd.exe prefix, UTF-16 output that arrives as single bytes, and temporary
 * file paths.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using Logging.Api;

namespace Common.Process
{
    public class CommandLineProcessStarter
    {
        /// <summary>
        /// Options of the most recent start; the output handlers read them to decide whether to
        /// echo lines to the console.
        /// </summary>
        CommandLineProcessStarterOptions commandLineProcessStarterOptions = null;
        /// <summary>
        /// Turns each received line that is really UTF-16 bytes, one byte per char, back into
        /// normal text.
        /// </summary>
        readonly StandardStreamStyleStringToStringConversion standardStreamStyleStringToStringConversion = new StandardStreamStyleStringToStringConversion();

        /// <summary>
        /// Validates the cmd.exe prefix, logs, starts the process and returns it still running. The
        /// options must not be null, because they are read directly. The caller gets output only
        /// through WaitForProcess on this same instance, because redirected lines go into this
        /// instance's builders.
        /// </summary>
        public System.Diagnostics.Process StartCommandLineStartingWithCmdexe(string commandLineStartingWithCmdexe, CommandLineProcessStarterOptions commandLineProcessStarterOptions)
        {
            System.Diagnostics.Process process = null;

            // Stored before the process starts so that the output handlers, which run on other
            // threads once reading begins, see the options of this run.
            this.commandLineProcessStarterOptions = commandLineProcessStarterOptions;

            var start = new CommandLineStartingWithCmdexeComputer(
                commandLineStartingWithCmdexe,
                commandLineProcessStarterOptions);

            // The check is against the exact text "cmd.exe /c", so a line such as "cmd /c dir" or
            // one with leading spaces is rejected.
            if (!start.StartsWithCmdExeSlashC())
            {
                throw new ArgumentException($"Command line must start with 'cmd.exe /c'. Given command line is '{commandLineStartingWithCmdexe}'.", nameof(commandLineStartingWithCmdexe));
            }
            // Everything after "cmd.exe", trimmed, becomes the argument string, and FileName is
            // fixed to cmd.exe; e.g. "cmd.exe /c call "x.bat"" gives "/c call "x.bat"".
            string arguments = start.GetCommandLineArguments();

            string cmdexeSlashC_Command_ForLogging = start.GetCommandLineForLogging();

            // When logging the command line is turned off, the logging text is empty and only
            // "Starting process." is logged.
            string log = $">> Starting process" + (!string.IsNullOrEmpty(cmdexeSlashC_Command_ForLogging) ? $" with command line '{cmdexeSlashC_Command_ForLogging}'." : ".");
            Logger.Information(log);

            ProcessStartInfo processStartInfo = new ProcessStartInfo
            {
                CreateNoWindow = true,
                UseShellExecute = false,
                FileName = "cmd.exe",
                Arguments = arguments
            };

            // The callback runs after the defaults above are set, so it can replace FileName,
            // Arguments or window settings. The redirect flags below are set afterwards and win
            // when redirection is on.
            if (commandLineProcessStarterOptions.Callback_OverwriteMembersOfProcessStartInfo != null)
            {
                commandLineProcessStarterOptions.Callback_OverwriteMembersOfProcessStartInfo.Invoke(processStartInfo);
            }

            // Fresh builders for this run, so output of an earlier process on this instance is
            // dropped. When redirection is off they stay empty, and WaitForProcess returns empty
            // output strings.
            stdoutContent = new StringBuilder();
            stderrContent = new StringBuilder();

            // Redirection requires UseShellExecute to be false, as set above; a callback that sets
            // it back to true while redirection is on makes Start throw.
            if (commandLineProcessStarterOptions.RedirectStandardStreams)
            {
                processStartInfo.RedirectStandardOutput = true;
                processStartInfo.RedirectStandardError = true;
            }

            process = new System.Diagnostics.Process
            {
                StartInfo = processStartInfo,
            };

            // Handlers are attached before Start so that no line is missed once asynchronous
            // reading begins.
            if (commandLineProcessStarterOptions.RedirectStandardStreams)
            {
                process.OutputDataReceived += OutputDataReceivedHandler;
                process.ErrorDataReceived += ErrorDataReceivedHandler;
            }

            process.Start();

            // BeginOutputReadLine and BeginErrorReadLine need a started process, so they come
            // after Start. Reading both streams asynchronously keeps the child from blocking on a
            // full pipe.
            if (commandLineProcessStarterOptions.RedirectStandardStreams)
            {
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
            }

            return process;
        }

        /// <summary>
        /// Uses default options: output is redirected, nothing is echoed, and only exit status 0
        /// counts as success.
        /// </summary>
        public System.Diagnostics.Process StartCommandLineStartingWithCmdexe(string commandLineStartingWithCmdexe)
        {
            return StartCommandLineStartingWithCmdexe(commandLineStartingWithCmdexe, new CommandLineProcessStarterOptions());
        }

        /// <summary>
        /// Blocks until the process exits, returns its exit status and collected output, and logs
        /// the result. It never throws for a failing exit status; only the log level changes. Null
        /// options are accepted here and mean that only 0 counts as success.
        /// </summary>
        public ResultOfWaitForProcess WaitForProcess(System.Diagnostics.Process process, CommandLineProcessStarterOptions commandLineProcessStarterOptions)
        {
            // The parameterless WaitForExit also waits for the asynchronous output handlers to
            // finish, so the builders are complete when they are read next.
            process.WaitForExit();
            // ExitCode is read before Close, because after Close the process object can no longer
            // report it.
            ResultOfWaitForProcess result = new ResultOfWaitForProcess
            {
                ExitStatus = process.ExitCode,
                StandardOutput = stdoutContent.ToString(),
                StandardError = stderrContent.ToString(),
            };
            process.Close();

            // Example: stderr "bad" and stdout "ok" give "STDERR 'bad'. STDOUT 'ok'.", each still
            // carrying the line break the handlers added. Stdout is cut to its first 300 chars;
            // stderr is logged whole.
            string log = string.Empty;
            if (!string.IsNullOrEmpty(result.StandardError))
            {
                log = $"STDERR '{result.StandardError}'.";
            }
            if (!string.IsNullOrEmpty(result.StandardOutput))
            {
                if (!string.IsNullOrEmpty(log))
                {
                    log += " ";
                }
                string startOfConsoleOutput = ExtractorFromString_Start(result.StandardOutput, 300);
                log += $"STDOUT '{startOfConsoleOutput}'.";
            }

            // Exit status 0 always counts as success, and the options can add more; e.g.
            // AdditionalSuccessExitStatuses {1} makes status 1 log as success too. Duplicates make
            // no difference.
            List<int> successStatuses = new List<int>
            {
                0
            };

            if (commandLineProcessStarterOptions != null)
            {
                successStatuses.AddRange(commandLineProcessStarterOptions.AdditionalSuccessExitStatuses);
            }

            if (successStatuses.Contains(result.ExitStatus))
            {
                Logger.Information($"Process finished and succeeded. Exit status {result.ExitStatus}. {log}");
            }
            else
            {
                Logger.Error($"Process finished and failed. Exit status {result.ExitStatus}. {log}");
            }

            return result;
        }

        public ResultOfWaitForProcess WaitForProcess(System.Diagnostics.Process process)
        {
            return WaitForProcess(process, new CommandLineProcessStarterOptions());
        }

        /// <summary>
        /// Starts and then waits on the same instance, which keeps the output builders paired with
        /// this process.
        /// </summary>
        public ResultOfWaitForProcess RunCommandLineStartingWithCmdexe(string commandLineStartingWithCmdexe, CommandLineProcessStarterOptions commandLineProcessStarterOptions)
        {
            System.Diagnostics.Process process = this.StartCommandLineStartingWithCmdexe(commandLineStartingWithCmdexe, commandLineProcessStarterOptions);
            return WaitForProcess(process, commandLineProcessStarterOptions);
        }

        public ResultOfWaitForProcess RunCommandLineStartingWithCmdexe(string commandLineStartingWithCmdexe)
        {
            return RunCommandLineStartingWithCmdexe(commandLineStartingWithCmdexe, new CommandLineProcessStarterOptions());
        }

        /// <summary>
        /// Writes the text to a new temporary .bat file, runs it through "cmd.exe /c call" and
        /// waits. The file is deleted when the using block ends, after the process has exited.
        /// </summary>
        public ResultOfWaitForProcess RunBatchFileContentWithCmdexe(string batchFileContent, CommandLineProcessStarterOptions commandLineProcessStarterOptions)
        {
            ResultOfWaitForProcess result = null;
            using (TemporaryFileWithAutoDelete batchTmp = new TemporaryFileWithAutoDelete(".bat"))
            {
                File.WriteAllText(batchTmp.FilePath, batchFileContent);
                // The path is quoted because the temp folder path can contain spaces.
                string commandLine = "cmd.exe /c call \"" + batchTmp.FilePath + "\"";
                System.Diagnostics.Process process = StartCommandLineStartingWithCmdexe(commandLine, commandLineProcessStarterOptions);
                result = WaitForProcess(process, commandLineProcessStarterOptions);
            }
            return result;
        }

        /// <summary>
        /// Starts the batch text without waiting, so the file cannot be deleted here. Instead a
        /// last line is appended that deletes the script itself (%~f0 is the full path of the
        /// running batch file) and exits. If the given text exits earlier, that line does not run
        /// and the file stays.
        /// </summary>
        public System.Diagnostics.Process StartBatchFileContentWithCmdexe(string batchFileContent, CommandLineProcessStarterOptions commandLineProcessStarterOptions)
        {
            string tmp = new TempFilePath().CreateTempFilePath(".bat");
            File.WriteAllText(tmp, batchFileContent + Environment.NewLine + "del \"%~f0\" & exit" + Environment.NewLine);
            string commandLine = "cmd.exe /c \"" + tmp + "\"";
            return StartCommandLineStartingWithCmdexe(commandLine, commandLineProcessStarterOptions);
        }

        public ResultOfWaitForProcess RunBatchFileContentWithCmdexe(string batchFileContent)
        {
            return RunBatchFileContentWithCmdexe(batchFileContent, new CommandLineProcessStarterOptions());
        }

        /// <summary>
        /// Returns the first count chars, or the whole text when it is not longer; e.g. a 1000-char
        /// output with count 300 gives 300 chars.
        /// </summary>
        string ExtractorFromString_Start(string text, int count)
        {
            if (count >= text.Length)
            {
                return text;
            }
            return text.Substring(0, count);
        }

        /* Completed redirection mechanism
         */
        StringBuilder stdoutContent = new StringBuilder();
        /// <summary>
        /// Collected stdout and stderr of the current run: one converted line plus a line break per
        /// received line. Replaced at each start and read by WaitForProcess.
        /// </summary>
        StringBuilder stderrContent = new StringBuilder();

        /// <summary>
        /// Raised on a background thread for each stdout line, with its line terminator removed.
        /// </summary>
        void OutputDataReceivedHandler(object sender, System.Diagnostics.DataReceivedEventArgs e)
        {
            try
            {
                // Null Data marks the end of the stream and is skipped.
                if (e.Data != null)
                {
                    this.stdoutContent.Append(this.standardStreamStyleStringToStringConversion.StandardStreamStyleStringToString(e.Data) + Environment.NewLine);
                    // The echo writes the converted line, so the console shows the same text that
                    // is collected.
                    if (commandLineProcessStarterOptions.WhenRedirectingStandardStreams_AlsoWriteToPreviousStandardStreams)
                    {
                        System.Console.Out.WriteLine(this.standardStreamStyleStringToStringConversion.StandardStreamStyleStringToString(e.Data));
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed so that they do not escape on the reading
                // thread.
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Same as the stdout handler, but for stderr, and it echoes to the console's error stream.
        /// </summary>
        void ErrorDataReceivedHandler(object sender, System.Diagnostics.DataReceivedEventArgs e)
        {
            try
            {
                if (e.Data != null)
                {
                    this.stderrContent.Append(this.standardStreamStyleStringToStringConversion.StandardStreamStyleStringToString(e.Data) + Environment.NewLine);
                    if (commandLineProcessStarterOptions.WhenRedirectingStandardStreams_AlsoWriteToPreviousStandardStreams)
                    {
                        System.Console.Error.WriteLine(this.standardStreamStyleStringToStringConversion.StandardStreamStyleStringToString(e.Data));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// GetCurrentMethod here is the static initializer, so DeclaringType names this class for
        /// the logger.
        /// </summary>
        static readonly ILogger Logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }

    /// <summary>
    /// Repairs output lines in which UTF-16 little-endian bytes arrived one per char.
    /// </summary>
    class StandardStreamStyleStringToStringConversion
    {
        /// <summary>
        /// Decodes only when the length is even and the first chars, up to 10, alternate non-zero
        /// and zero. For example, "A\0B\0" becomes the bytes 41 00 42 00 and decodes as "AB".
        /// Anything else, such as "AB" or an odd length like "A\0B", is returned as given.
        /// </summary>
        public string StandardStreamStyleStringToString(string textAsStandardStreamStyleString)
        {
            if (string.IsNullOrEmpty(textAsStandardStreamStyleString))
            {
                return string.Empty;
            }
            // A single NUL char becomes empty rather than passing through the length-1 case below.
            if (textAsStandardStreamStyleString == "\0")
            {
                return string.Empty;
            }
            // Any other single char is returned as is, since one char cannot hold a pair.
            if (textAsStandardStreamStyleString.Length == 1)
            {
                return textAsStandardStreamStyleString;
            }
            bool areOnlyEvenCharsBackslashZero = AreOnlyEvenCharsBackslashZero(textAsStandardStreamStyleString);
            string result = textAsStandardStreamStyleString;
            if (areOnlyEvenCharsBackslashZero && (textAsStandardStreamStyleString.Length % 2 == 0))
            {
                List<byte> bytes = new List<byte>(textAsStandardStreamStyleString.Length - 2);
                foreach (char ch in textAsStandardStreamStyleString)
                {
                    bytes.Add((byte)ch);
                }
                // Only the first 10 chars were checked. Here each char is cut to its low byte, and
                // the pairs are read as UTF-16 little-endian.
                result = Encoding.Unicode.GetString(bytes.ToArray());
            }
            return result;
        }

        /// <summary>
        /// Returns true when, in the first 10 chars (or all of them, if fewer), every even index is
        /// non-zero and every odd index is zero. A string shorter than 2 gives false.
        /// </summary>
        bool AreOnlyEvenCharsBackslashZero(string textAsStandardStreamStyleString)
        {
            if (textAsStandardStreamStyleString.Length < 2)
            {
                return false;
            }
            bool areOnlyEvenCharsNull = true;
            int countOfCharsToCheck = textAsStandardStreamStyleString.Length > 10 ? 10 : textAsStandardStreamStyleString.Length;
            for (int i = 0; i < countOfCharsToCheck; i++)
            {
                if ((i % 2 == 0) && (textAsStandardStreamStyleString[i] == 0))
                {
                    areOnlyEvenCharsNull = false;
                    break;
                }
                else if ((i % 2 == 1) && (textAsStandardStreamStyleString[i] != 0))
                {
                    areOnlyEvenCharsNull = false;
                    break;
                }
            }
            return areOnlyEvenCharsNull;
        }
    }

    /// <summary>
    /// Splits a "cmd.exe /c ..." line into the arguments for cmd.exe and the text to log.
    /// </summary>
    class CommandLineStartingWithCmdexeComputer
    {
        readonly string commandLineStartingWithCmdexe;
        readonly CommandLineProcessStarterOptions commandLineProcessStarterOptions;

        public const string CmdExeSlashC = "cmd.exe /c";
        public const string CmdExe = "cmd.exe";

        public CommandLineStartingWithCmdexeComputer(
            string commandLineStartingWithCmdexe,
            CommandLineProcessStarterOptions commandLineProcessStarterOptions)
        {
            this.commandLineStartingWithCmdexe = commandLineStartingWithCmdexe;
            this.commandLineProcessStarterOptions = commandLineProcessStarterOptions;
        }

        public bool StartsWithCmdExeSlashC()
        {
            return this.commandLineStartingWithCmdexe.StartsWith(CmdExeSlashC);
        }

        /// <summary>
        /// Cuts "cmd.exe" (7 chars) and the whitespace after it, so the "/c" stays in the
        /// arguments.
        /// </summary>
        public string GetCommandLineArguments()
        {
            return this.commandLineStartingWithCmdexe.Substring(CmdExe.Length).TrimStart();
        }

        public string GetCommandLineForLogging()
        {
            if (!this.commandLineProcessStarterOptions.CanLogCommandLine)
            {
                return string.Empty;
            }

            // A set logging text replaces the real command line in the log; null logs the real
            // one.
            return this.commandLineProcessStarterOptions.CommandLineStartingWithCmdexe_ForLogging ?? this.commandLineStartingWithCmdexe;
        }
    }

    /// <summary>
    /// Owns a temporary file path and deletes the file on Dispose, or from the finalizer if Dispose
    /// is never called. The file itself is not created here; the user writes it.
    /// </summary>
    class TemporaryFileWithAutoDelete : IDisposable
    {
        readonly string extension;

        public TemporaryFileWithAutoDelete(string extension)
        {
            // The extension must start with '.' and have at least one more char: ".bat" passes,
            // while "." and "bat" throw.
            if ((extension == null) || (extension.Length < 2) || !extension.StartsWith("."))
            {
                throw new ArgumentException($"Extension must start with '.'. Given extension '{extension}'.", nameof(extension));
            }
            this.extension = extension;
            FilePath = new TempFilePath().CreateTempFilePath(this.extension);
        }

        ~TemporaryFileWithAutoDelete()
        {
            Dispose(false);
        }

        public string FilePath { get; }

        /// <summary>
        /// Deletes only if the file exists, so disposing when nothing was written does nothing.
        /// </summary>
        void DeleteFile()
        {
            if ((FilePath != null) && File.Exists(FilePath))
            {
                File.Delete(FilePath);
            }
        }

        bool disposedValue = false;

        /// <summary>
        /// Deletion runs at most once. Any failure, such as a file still in use, is swallowed, so
        /// neither Dispose nor the finalizer throws.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                try
                {
                    DeleteFile();
                }
                catch
                {
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    class TempFilePath
    {
        public string CreateTempFilePath(string extension)
        {
            string tempPath = Path.GetTempPath();
            // A new GUID plus the extension gives a unique name in the user's temp folder, e.g.
            // "<temp>\<guid>.bat". The file is not created.
            string tempFileFullPath = Path.Combine(tempPath, Guid.NewGuid() + extension);
            return tempFileFullPath;
        }
    }

    /// <summary>
    /// Settings for one run; a new instance uses the defaults below.
    /// </summary>
    public class CommandLineProcessStarterOptions
    {
        /// <summary>
        /// Exit statuses besides 0 that WaitForProcess logs as success.
        /// </summary>
        public List<int> AdditionalSuccessExitStatuses = new List<int>();
        /// <summary>
        /// Text logged in place of the real command line; null logs the real one.
        /// </summary>
        public string CommandLineStartingWithCmdexe_ForLogging;
        /// <summary>
        /// False logs no command line at all and takes precedence over the text above.
        /// </summary>
        public bool CanLogCommandLine = true;
        /// <summary>
        /// When false, output is not captured, and ResultOfWaitForProcess has empty StandardOutput
        /// and StandardError.
        /// </summary>
        public bool RedirectStandardStreams = true; // Note: Instead, we could use https://blogs.msdn.microsoft.com/oldnewthing/20110707-00/?p=10223
        /// <summary>
        /// Also prints each captured line to this process's console, stdout to Console.Out and
        /// stderr to Console.Error. It has effect only when redirection is on.
        /// </summary>
        public bool WhenRedirectingStandardStreams_AlsoWriteToPreviousStandardStreams = false;

        /// <summary>
        /// Membere that ProcessStartInfo can have are as follows:
        /// Arguments
        /// FileName
        /// LoadUserProfile
        /// Verb
        /// 
        /// ProcessWindowStyle
        /// RedirectStandardError
        /// RedirectStandardInput
        /// RedirectStandardOutput
        /// 
        /// UseShellExecute
        /// </summary>
        /// 
        public Action<ProcessStartInfo> Callback_OverwriteMembersOfProcessStartInfo;
    }

    /// <summary>
    /// Outcome of WaitForProcess; each output string holds its lines, each followed by a line
    /// break.
    /// </summary>
    public class ResultOfWaitForProcess
    {
        public int ExitStatus;
        public string StandardOutput;
        public string StandardError;
    }
}
