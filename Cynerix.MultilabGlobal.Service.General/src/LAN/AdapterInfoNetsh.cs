/*
 * Runs netsh with "interface show interface" in a hidden window and turns its table output into
 * one AdapterInfoNetsh per row. FindAll starts the process and captures standard output and error.
 * When netsh exits with a non-zero code, it throws a Win32Exception carrying that code and the
 * error text. Otherwise it hands the output to ParseOutput, which fills the list in place.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;

namespace Cynerix.MultilabGlobal.Service.General.LAN
{
    public class AdapterInfoNetsh
    {
        public string AdminState { get; set; }
        public string State { get; set; }
        public string Type { get; set; }
        public string InterfaceName { get; set; }

        public static List<AdapterInfoNetsh> FindAll()
        {
            // Falls back to resolving netsh through the search path when it is not at the usual
            // system location.
            string applicationPath = @"C:\Windows\System32\netsh.exe";
            if (!File.Exists(applicationPath))
                applicationPath = "netsh";

            Process myProcess = new Process();
            myProcess.StartInfo = new ProcessStartInfo(applicationPath);
            
            myProcess.StartInfo.Arguments = "interface show interface";
            myProcess.StartInfo.UseShellExecute = false;
            myProcess.StartInfo.RedirectStandardError = true;
            myProcess.StartInfo.RedirectStandardOutput = true;
            myProcess.StartInfo.CreateNoWindow = true;
            myProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            myProcess.Start();
            // Both streams are drained while the child runs, so output larger than the pipe buffer
            // cannot stall the child before it exits.
            var errorTask = myProcess.StandardError.ReadToEndAsync();
            var std = myProcess.StandardOutput.ReadToEnd();
            myProcess.WaitForExit();
            var errorCode = myProcess.ExitCode;
            var error = errorTask.Result;
            if (errorCode != 0)
                throw new Win32Exception(errorCode, "netsh command returned with code: " + errorCode + " -> " + error);

            var netIntList = new List<AdapterInfoNetsh>();
            ParseOutput(netIntList, std);
            return netIntList;
        }

        internal static void ParseOutput(List<AdapterInfoNetsh> netInt, string output)
        {
            // Blank lines are dropped, so the first two remaining lines are the column header and
            // its dashed underline, and output of two or fewer lines leaves the list empty.
            var lines = output.Split(new string[] { Environment.NewLine }, Int32.MaxValue, StringSplitOptions.RemoveEmptyEntries);
            if (lines.Length <=2)
                return;
            var reg = new Regex(@"[ ]{2,}", RegexOptions.Compiled);
            for (int i = 2; i < lines.Length; i++)
            {
                // Columns are split on runs of two or more spaces, stopping at four parts, so
                // "Enabled    Connected    Dedicated    Ethernet 2" keeps the name "Ethernet 2"
                // whole; every row must yield four columns.
                var values = reg.Split(lines[i],4);
                var adapterInfo = new AdapterInfoNetsh();
                adapterInfo.AdminState = values[0];
                adapterInfo.State = values[1];
                adapterInfo.Type = values[2];
                adapterInfo.InterfaceName = values[3];
                netInt.Add(adapterInfo);
            }
        }
    }
}
