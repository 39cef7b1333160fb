/*
 * Static helpers that share no state: GetReportLocation joins the running assembly's folder, a
 * Reports subfolder and a report file name. GetTempPdfFileLocation and DeleteTempFile produce and
 * remove temporary paths, KillProcess ends a process, and ReplaceInvalidFilenameCharacters turns a
 * string into a usable file name.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Enums;
using Cynerix.MultilabGlobal.Wpf.Client.Properties;

namespace Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers
{
    public class FileUtils
    {
        public static string GetReportLocation(MLGReport report)
        {
            string reportName = "";

            // Only History has a file name; any other value leaves reportName empty, so the result
            // ends in "\Reports\" with no file.
            switch (report)
            {
                case MLGReport.History:
                    reportName = "HistoryReport.rdlc";
                    break;
            }
            return GetAssemblyLocation() + @"\Reports\" + reportName;
        }

        private static string GetAssemblyLocation()
        {
            StringBuilder assemblyLocation = new StringBuilder();
            // Cuts the executing assembly's path at its last backslash, so "C:\App\Client.exe"
            // gives "C:\App" with no trailing separator, which is why GetReportLocation adds a
            // leading backslash.
            assemblyLocation.Append(System.Reflection.Assembly.GetExecutingAssembly().Location.Substring(0, System.Reflection.Assembly.GetExecutingAssembly().Location.LastIndexOf(@"\")));
            return assemblyLocation.ToString();
        }

        public static string GetTempPdfFileLocation()
        {
            // GetTempFileName creates an empty .tmp file on disk; ChangeExtension only alters the
            // returned string, so no .pdf file exists yet.
            return Path.ChangeExtension(Path.GetTempFileName(), ".pdf");
        }

        public static void DeleteTempFile(string fileToDelete)
        {
            // Only an empty string is skipped; File.Delete does not throw for a path that does not
            // exist.
            if (fileToDelete != string.Empty)
                File.Delete(fileToDelete);
        }

        public static void KillProcess(Process process)
        {
            if (process != null)
                process.Kill();
        }

        public static void KillProcess(string processName)
        {
            // Matches the process name exactly (without ".exe") and kills only the first match.
            Process process = Process.GetProcesses().Where(w => w.ProcessName == processName).FirstOrDefault();
            if (process != null)
                process.Kill();
        }

        public static string ReplaceInvalidFilenameCharacters(string filename, string substitute = "_")
        {
            if (filename == null)
                return null;

            if (substitute == null)
                throw new ArgumentNullException("substitute");

            // Merges the characters invalid in file names with those invalid in paths, each listed
            // once.
            var invalidFilenameChars = Path.GetInvalidFileNameChars().Union(Path.GetInvalidPathChars()).Distinct();

            foreach (char invalidFilenameChar in invalidFilenameChars)
            {
                // Each invalid character is replaced everywhere, e.g. "a/b:c" becomes "a_b_c"; an
                // empty substitute removes them.
                filename = filename.Replace(invalidFilenameChar.ToString(), substitute);
            }

            return filename;
        }
    }
}
