/*
 * Describes the operating system as a component that is always installed and in use, with
 * Environment.OSVersion as its version. The operational check depends on the
 * OSVersion.GetOperatingSystem result. For one value it needs the file-based write filter reported
 * as enabled by fbwfMgr and the Winlogon shell replaced. For another it asks the WMI
 * WESL_UserSetting class whether it is enabled. Any other value gives NotSupported.
 */
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Hardware;
using HardwareComponent = Cynerix.MultilabGlobal.Service.General.Hardware.HardwareComponent;
using Cynerix.iM2.Logging;

using Microsoft.Win32;

using OSVersionExtension;

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Management;

namespace Cynerix.MultilabGlobal.Service.Hardware.Components {
  [HardwareComponentDirective(Type = HardwareComponentType.OperatingSystem)]
  public class OperatingSystemComponent : HardwareComponent {
    protected override InstallState GetInstallState() {
      return InstallState.Installed;
    }

    protected override OperationalState GetOperationalState() {
      if(OSVersion.GetOperatingSystem() == (OSVersionExtension.OperatingSystem)10) {
        bool operational;
			  try {
			  	// The && stops early, so the registry is only checked when the write filter
			  	// reports enabled. A failed fbwfMgr run is logged and gives NotFinalized.
			  	operational = WriteFilterEnabled(false) && MlgBootEnabled();
			  }
			  catch(Exception ex) {
				  MlgLogger.Instance.WriteLogEntryAssync(ex,
                                                   "failure checking operationability of OS Component",
                                                   TraceEventType.Warning,  PriorityFilter.Error | PriorityFilter.Logfile);
					operational = false;
			  }
			  return operational ? OperationalState.Operational : OperationalState.NotFinalized;
    	}
      if(OSVersion.GetOperatingSystem() == (OSVersionExtension.OperatingSystem)16) {
        try {
          // Calls the IsEnabled method of the WESL_UserSetting class in the standardcimv2\embedded
          // namespace and reads its Enabled output. A failure here gives Unspecified rather than
          // NotFinalized.
          using (var cimClass = new ManagementClass("\\\\localhost\\root\\standardcimv2\\embedded:WESL_UserSetting")) {
            ManagementBaseObject outputParameters = cimClass.InvokeMethod("IsEnabled", null, null);
            return ((bool)outputParameters["Enabled"]) ? OperationalState.Operational : OperationalState.NotFinalized;
          }
        }
        catch (Exception ex) {
          MlgLogger.Instance.WriteLogEntryAssync(ex,
                                                   "failure checking operationability of OS Component",
                                                   TraceEventType.Warning,
                                                   PriorityFilter.Error | PriorityFilter.Logfile);
          return OperationalState.Unspecified;
        }
      }
			return OperationalState.NotSupported;
    }

    protected override bool GetInUse(SettingsDetails settings) {
      return true;
    }

    protected override string GetSoftwareVersion() {
      return Environment.OSVersion.Version.ToString();
    }
    
		/// <summary>
		/// Returns true when the Winlogon Shell value is anything other than explorer.exe, compared
		/// after lowercasing and trimming, so "Explorer.exe " counts as false. A missing key gives
		/// false, but a missing value reads as an empty string and gives true. The key is closed in
		/// every case.
		/// </summary>
		static bool MlgBootEnabled() {
			RegistryKey localMachineRegistry = Registry.LocalMachine;
			RegistryKey key = null;
			try {
				key = localMachineRegistry.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\WinLogon");
				if (key != null) {
					var value = key.GetValue("Shell", "").ToString().ToLower().Trim();
					return !value.Equals("explorer.exe");
				}
				
			} finally {
				if (key != null) key.Close();
			}
			return false;
		}
		
		/// <summary>
		/// Tries the system32 copy first, then a fixed winsxs path, and finally leaves the bare
		/// file name for the process launcher to resolve.
		/// </summary>
		private static string ProbefbwfMgrPath() {
			string path="c:\\windows\\system32\\fbwfMgr.exe";
			if (File.Exists (path)) return path;
			
			path = "C:\\Windows\\winsxs\\x86_microsoft-windows-e..ilebasedwritefilter_31bf3856ad364e35_6.1.7601.17514_none_bf89899a06bfa7a0\\fbwfMgr.exe";
			if (File.Exists (path)) return path;
			
			return "fbwfMgr.exe";
		}
		
		private static bool WriteFilterEnabled(bool afterReboot) {
			var prc = new Process();
			prc.StartInfo = new ProcessStartInfo(ProbefbwfMgrPath());
			prc.StartInfo.UseShellExecute = false;
			prc.StartInfo.RedirectStandardError = true;
			prc.StartInfo.RedirectStandardOutput = true;
			prc.StartInfo.CreateNoWindow = true;
			prc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;				

			prc.Start();
			// Standard error is read asynchronously while standard output is read to the end, so a
			// full error pipe cannot block the child while this thread waits on output.
			var errorTask = prc.StandardError.ReadToEndAsync();
			var outputMessage = prc.StandardOutput.ReadToEnd();
			var errorMessage = errorTask.Result;
			prc.WaitForExit();
			
			var exitCode = prc.ExitCode;
			
  			// A non-zero exit code throws, with the captured error text, and the caller logs it.
  			if (exitCode != 0) {
  				throw new Win32Exception(exitCode, "fbwfmgr command returned with code: " + exitCode + " -> " + errorMessage);
  			}
			
			// Output with no non-empty lines counts as not enabled.
			var lines=outputMessage.Split(new[] { Environment.NewLine }, Int32.MaxValue, StringSplitOptions.RemoveEmptyEntries);
			if (lines == null || lines.Length==0) return false;
				string state=null;
				foreach(string line in lines) {
					var lowerLine=line.ToLower().Trim();
					// With afterReboot false, the first "filter state:" line is used; with true,
					// the last one wins. The chosen line is then tested for the text "enabled".
					if (lowerLine.StartsWith ("filter state:")) {
						state=lowerLine;
						if (!afterReboot) break;
					}
				}
				return (state != null && state.Contains ("enabled"));
		}
  }
}
