using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Common.Process;
using Common.ProductExecutable;
using Common.Security;
using Common.String;
using Common.TextFile;
using Common.Thread;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tests in this collection run one at a time, never in parallel with each other.
    /// </summary>
    [Collection("StandIns")]
    public class CommandLineTests
    {
        [Fact]
        public void CommandLine_And_BatchText_GiveExitStatusAndStreams()
        {
            // Only a command line starting with lowercase 'cmd.exe /c' is accepted.
            ResultOfWaitForProcess command = new CommandLineProcessStarter().RunCommandLineStartingWithCmdexe("cmd.exe /c echo hello");
            // 'exit 3' sets the exit status, and '1>&2' sends that line to standard error instead
            // of standard output.
            ResultOfWaitForProcess batch = new CommandLineProcessStarter().RunBatchFileContentWithCmdexe("echo out\necho err 1>&2\nexit 3\n");

            Assert.Equal(0, command.ExitStatus);
            Assert.Equal("hello" + Environment.NewLine, command.StandardOutput);
            Assert.Equal(3, batch.ExitStatus);
            Assert.Equal("out" + Environment.NewLine, batch.StandardOutput);
            Assert.Equal("err" + Environment.NewLine, batch.StandardError);
        }

        [Fact]
        public void CommandLineNotStartingWithCmdexeSlashC_IsRefused()
        {
            // Both a missing prefix and a prefix in different case throw ArgumentException.
            Assert.Throws<ArgumentException>(() => new CommandLineProcessStarter().RunCommandLineStartingWithCmdexe("echo hello"));
            Assert.Throws<ArgumentException>(() => new CommandLineProcessStarter().RunCommandLineStartingWithCmdexe("CMD.EXE /c echo hello"));
        }

        [Fact]
        public void StandardStreamStyleText_Utf16IsDecoded_OtherTextKept()
        {
            var conversion = new StandardStreamStyleStringToStringConversion();

            // 'A\0B\0' is the UTF-16LE form of 'AB': even length with a zero at every odd index,
            // so it is decoded.
            Assert.Equal("AB", conversion.StandardStreamStyleStringToString("A\0B\0"));
            // Each byte of the UTF-16 encoding becomes one char, as when a stream is read byte by
            // byte.
            Assert.Equal("hello world", conversion.StandardStreamStyleStringToString(new string(Array.ConvertAll(Encoding.Unicode.GetBytes("hello world"), b => (char)b))));
            // Odd length, a zero at an even index, or plain text stay as they are.
            Assert.Equal("A\0B", conversion.StandardStreamStyleStringToString("A\0B"));
            Assert.Equal("\0A\0B", conversion.StandardStreamStyleStringToString("\0A\0B"));
            Assert.Equal("AB", conversion.StandardStreamStyleStringToString("AB"));
            // A single zero and null both give an empty string.
            Assert.Equal(string.Empty, conversion.StandardStreamStyleStringToString("\0"));
            Assert.Equal(string.Empty, conversion.StandardStreamStyleStringToString(null));
        }

        [Fact]
        public void KillProcess_EndsMainApplication()
        {
            string directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(directory);
            string mainAppExe = Path.Combine(directory, BrandingNS.ProductFileName.MainAppExe);
            // The copy carries the main application's file name, so KillProcess finds it by that
            // name.
            File.Copy("/bin/sleep", mainAppExe);
            try
            {
                // 60 seconds keeps it running well past the 5000 ms wait for exit.
                using (Process mainApp = Process.Start(new ProcessStartInfo(mainAppExe, "60") { UseShellExecute = false }))
                {
                    new MainAppClient().KillProcess();

                    Assert.True(mainApp.WaitForExit(5000));
                }
            }
            finally
            {
                // The recursive delete removes the copied executable even when an assert fails.
                Directory.Delete(directory, true);
            }
        }

        [Fact]
        public void TroubleshooterCalls_ReachTroubleshooterWithTheirOptions()
        {
            // NewText returns only what was logged after this point.
            LogWatch log = new LogWatch();
            TroubleshooterCaller troubleshooterCaller = new TroubleshooterCaller();

            troubleshooterCaller.EnableVerboseLog();
            troubleshooterCaller.EnableVerboseLog(true);
            troubleshooterCaller.StopProcesses();
            troubleshooterCaller.DisableVerboseLog_IfTimeIntervalHasPassed();

            string text = log.NewText();
            // The trailing newline shows the call without arguments adds nothing after
            // --EnableVerboseLog; passing true adds --DoNotRestart.
            Assert.Contains("troubleshooter options: --EnableVerboseLog\n", text);
            Assert.Contains("troubleshooter options: --EnableVerboseLog --DoNotRestart", text);
            Assert.Contains("troubleshooter options: --StopProcesses", text);
            // The troubleshooter path is quoted inside a cmd.exe /c command line.
            Assert.Contains($"'cmd.exe /c \"{troubleshooterCaller.GetPathOfTroubleshooterExe()}\" --DisableVerboseLog --IfTimeIntervalHasPassed'", text);
        }
    }

    public class CommonLibraryTests
    {
        [Fact]
        public void IniFile_ReadsValues_AndImproveKeepsInitialValueForEmptyOrMissingEntry()
        {
            string filePath = Path.GetTempFileName();
            // Covers first and last lines, an empty value, and booleans written as TRUE and 1.
            File.WriteAllText(filePath, "First=1\nA=1\nEmpty=\nYes=TRUE\nOne=1\nLast=end");
            try
            {
                IniFile iniFile = new IniFile(filePath);

                Assert.Equal("1", iniFile.Read("First"));
                Assert.Equal("1", iniFile.Read("A"));
                Assert.Equal("end", iniFile.Read("Last"));
                // Improve returns the file's value, or the initial value when the entry is empty
                // or missing.
                Assert.Equal("1", iniFile.Improve("A", "initial"));
                Assert.Equal("initial", iniFile.Improve("Empty", "initial"));
                Assert.Equal("initial", iniFile.Improve("Missing", "initial"));
                // 'TRUE' gives true. '1' gives false even when the initial value is true.
                Assert.True(iniFile.ImproveBoolean("Yes", false));
                Assert.False(iniFile.ImproveBoolean("One", true));
                Assert.True(iniFile.ImproveBoolean("Empty", true));
                // A missing file reads as empty instead of throwing.
                Assert.Equal(string.Empty, new IniFile(filePath + ".missing").Read("A"));
                Assert.Equal("bpProductOverride.ini", Path.GetFileName(IniFilePath.ProductOverrideIni));
            }
            finally
            {
                File.Delete(filePath);
            }
        }

        [Fact]
        public void CancelledToken_EndsSleepAndThreadWithinAboutOneSlice()
        {
            using (CancellationTokenSource cancellationTokenSource = new CancellationTokenSource())
            {
                // The thread sleeps 60000 ms but must end within 1000 ms of the cancel.
                ThreadStarter threadStarter = new ThreadStarter(
                    o => new CancellableSleep(((CancellationTokenAndObject)o).CancellationToken).Sleep(60000),
                    cancellationTokenSource.Token);
                threadStarter.Start();
                // Lets the thread start sleeping before the cancel.
                Thread.Sleep(200);
                Stopwatch stopwatch = Stopwatch.StartNew();

                cancellationTokenSource.Cancel();
                // EndStop waits for the thread, so the stopwatch covers its whole exit.
                threadStarter.EndStop();

                Assert.True(stopwatch.ElapsedMilliseconds < 1000, $"{stopwatch.ElapsedMilliseconds} ms");
            }
        }

        [Fact]
        public void ExecutableOfThisProcess_AndItsFolderWithEndingSeparator()
        {
            ExecutableOfThisProcess executableOfThisProcess = new ExecutableOfThisProcess();
            string executable = executableOfThisProcess.GetFullPathOfExecutableOfThisProcess();

            Assert.True(File.Exists(executable));
            // The folder ends with exactly one separator.
            Assert.Equal(Path.GetDirectoryName(executable) + Path.DirectorySeparatorChar, executableOfThisProcess.GetDirectoryOfExecutableOfThisProcess());
            // A name that already ends with a separator gets no second one.
            Assert.Equal("dir" + Path.DirectorySeparatorChar, new DirectoryNameWithEndingSeparator().DirectoryName_EnsureHasEndingSeparator("dir" + Path.DirectorySeparatorChar));
        }

        [Fact]
        public void DoNotLoadDllFromPwd_ReachesKernel32()
        {
            // Passes when the native call does not throw.
            new SecurityMitigation_DoNotLoadDllFromPwd().Enable();
        }

        [Fact]
        public void ExtractorFromString_Rules()
        {
            ExtractorFromString extractor = new ExtractorFromString();

            Assert.Equal("b", extractor.GetStringBetween("a[b]c", "[", "]"));
            // With no end delimiter the rest of the string comes back, unless the last argument is
            // false, which gives empty.
            Assert.Equal("bc", extractor.GetStringBetween("a[bc", "[", "]"));
            Assert.Equal(string.Empty, extractor.GetStringBetween("a[bc", "[", "]", false));
            // With no start delimiter the result is empty.
            Assert.Equal(string.Empty, extractor.GetStringBetween("abc", "[", "]"));
            Assert.Equal("value", extractor.GetStringAfter("key=value", "="));
            // The rest keeps the separator at its start.
            Assert.Equal(Tuple.Create("a", ".b.c"), extractor.SplitFirst_RestBeginsWithSeparator("a.b.c", "."));
            // With no separator, true gives the whole string as the first part; the default gives
            // two empty strings.
            Assert.Equal(Tuple.Create("abc", string.Empty), extractor.SplitFirst_RestBeginsWithSeparator("abc", ".", true));
            Assert.Equal(Tuple.Create(string.Empty, string.Empty), extractor.SplitFirst_RestBeginsWithSeparator("abc", "."));
            Assert.Equal(Tuple.Create("k", "v=w"), extractor.SplitFirst_RestStartsAfterSeparator("k=v=w", "="));
            // Splits at the last separator, not the first.
            Assert.Equal(Tuple.Create("k=v", "w"), extractor.SplitRest_LastStartsAfterSeparator("k=v=w", "="));
            Assert.Equal("abc", extractor.GetBeginning_Nothrow("abcdef", 3));
            // Nothrow variants clamp to the string length and pass null through.
            Assert.Equal("abc", extractor.GetBeginning_Nothrow("abc", 10));
            Assert.Null(extractor.GetBeginning_Nothrow(null, 3));
            Assert.Equal("ef", extractor.GetEnd_Nothrow("abcdef", 2));
            Assert.Equal("abc", extractor.GetEnd_Nothrow("abc", 10));
            // CRLF and LF both split lines, and the final newline adds no empty line.
            Assert.Equal(new[] { "a", "b", "c" }, extractor.GetLines("a\r\nb\nc\n"));
            Assert.Empty(extractor.GetLines(string.Empty));
        }

        [Fact]
        public void StringReplacer_Rules()
        {
            StringReplacer replacer = new StringReplacer();

            Assert.Equal("x=2;", replacer.ReplaceStringBetween("x=1;", "x=", ";", "2"));
            // With no end delimiter the text is replaced up to the end, unless the last argument
            // is false.
            Assert.Equal("x=2", replacer.ReplaceStringBetween("x=1", "x=", ";", "2"));
            Assert.Equal("x=1", replacer.ReplaceStringBetween("x=1", "x=", ";", "2", false));
            // Without the start delimiter the input comes back unchanged.
            Assert.Equal("y=1;", replacer.ReplaceStringBetween("y=1;", "x=", ";", "2"));
            // 10 runs past the end, so everything from index 2 is replaced: 'ab' + 'Z'.
            Assert.Equal("abZ", replacer.ReplaceAt("abcd", 2, 10, "Z"));
        }
    }
}
