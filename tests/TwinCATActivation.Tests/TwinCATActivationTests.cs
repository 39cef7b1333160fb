using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TwinCATActivation.Enums;
using Xunit;

namespace TwinCATActivation.Tests
{
    public class TwinCATActivationTests
    {
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

        // Runs the program as its user does; a process exit code keeps only its low byte on Linux.
        private static (int Code, string Output) Run(string args, string log = null)
        {
            string exe = Path.Combine(Bin, "TwinCATActivation.exe");
            // This type exists only under Mono, and there the exe has to be run through mono.
            bool mono = Type.GetType("Mono.Runtime") != null;
            var start = new ProcessStartInfo(mono ? "mono" : exe, mono ? $"\"{exe}\" {args}" : args)
            {
                UseShellExecute = false, RedirectStandardOutput = true
            };
            // The variable is set even without a log, so no value inherited from the test's own
            // environment reaches the program.
            start.EnvironmentVariables["TCATSYSMANAGER_LOG"] = log ?? "";
            using (Process process = Process.Start(start))
            {
                // Output is read to its end before waiting, because a full pipe could otherwise
                // block the child and the wait would never end.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output);
            }
        }

        [Fact]
        public void ActivatesAndStartsTheConfiguration()
        {
            string log = Path.GetTempFileName();
            string tsm = Path.Combine(Bin, "Wired.tsm");

            Assert.Equal((int)ExitCodes.SUCCESS, Run($"-c \"{tsm}\"", log).Code);
            // Each line's first field, up to the first space, is dropped, leaving the call and its
            // argument.
            Assert.Equal(new[] { "OpenConfiguration " + tsm, "ActivateConfiguration " + tsm, "StartRestartTwinCAT" },
                File.ReadAllLines(log).Select(line => line.Substring(line.IndexOf(' ') + 1)));
        }

        [Fact]
        public void HelpIsPrinted()
        {
            // -h wins even when a configuration is given.
            var (code, output) = Run("-h -c Wired.tsm");

            Assert.Equal((int)ExitCodes.HELP, code);
            Assert.Contains("-c  <fullPathToTSM>", output);
        }

        [Theory]
        [InlineData("-c missing.tsm", ExitCodes.ERROR_FAILED_OPEN)]
        [InlineData("-c", ExitCodes.ERROR_FAILED_READ)]
        [InlineData("-tsm Wired.tsm", ExitCodes.ERROR_FAILED_PARSE)]
        public void FailuresEndWithTheirExitCode(string args, ExitCodes expected)
        {
            Assert.Equal((int)expected & 0xFF, Run(args).Code);
        }
    }
}
