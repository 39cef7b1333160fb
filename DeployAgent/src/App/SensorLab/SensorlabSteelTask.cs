using System;
using System.Linq;
using System.Diagnostics;
using DeployAgent.App.SensorLab.SensorlabSteel;
using DeployAgent.Logging;
using Microsoft.Win32;

namespace DeployAgent.App.SensorLab
{
	public class SensorlabSteelTask : SensorLabTask
	{
		public SensorlabSteelTask(SensorLabPackage package)
			: base(package, "SensorlabSteel", "SensorlabSteel")
		{
			// Both removals depend on the hardware type read by IsSensorlabSteelHardware.
			TaskItems.Add(new RemoveSerialWirelessCardFromHardwareTaskItem(this));
			TaskItems.Add(new RemoveSerialModeTtyFromHardwareTaskItem(this));
		}
	}

	public abstract class SensorlabSteelTaskItem : SensorLabTaskItem
	{
		protected SensorlabSteelTaskItem(SensorlabSteelTask task, string name, string description = null)
			: base(task, name, description)
		{
		}

		public new SensorlabSteelTask Task
		{
			get { return base.Task as SensorlabSteelTask; }
		}

		/// <summary>
		/// Check from Windows registry to see if the device a Sensor Lab Steel or a regular Sensor Lab device
		/// </summary>
		/// <returns>Indicate is the device is a Sensor Lab Steel</returns>
		protected static bool IsSensorlabSteelHardware()
		{
			try
			{
				RegistryView registryView = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
				var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView)
					.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\HEN");
				// A missing key or value counts as regular hardware.
				var value = key?.GetValue("InstrumentHardwareType");

				// Only the value 2 marks Steel hardware. A non-numeric value throws and is wrapped
				// below.
				if (value != null && Convert.ToInt32(value) == 2)
				{
					Logger.Instance.Log("Sensorlab Steel hardware detected. Remove 'Wireless via Wireless 2' option",
						Priority.High, Severity.Error);
					return true;
				}

				Logger.Instance.Log("Regular Sensorlab hardware detected", Priority.High,
					Severity.Error);
				return false;
			}
			catch (Exception ex)
			{
				throw new Exception("Unable to define the hardware of the instrument based on RegistryKey", ex);
			}
		}

		/// <summary>
		/// Run an external process and catch unwanted output
		/// </summary>
		/// <param name="command">The path to the executable</param>
		/// <param name="args">The arguments passed to the executable</param>
		protected void MonitorProcess(string command, string args)
		{
			Process p = new Process();
			p.StartInfo = new ProcessStartInfo(command)
			{
				Arguments = args,
				UseShellExecute = false,
				CreateNoWindow = true,
				WindowStyle = ProcessWindowStyle.Hidden,
				RedirectStandardError = true,
				RedirectStandardOutput = true,
				Verb = "runas"
			};

			p.Start();

			// Standard output is drained before the wait, so the child does not block on a full
			// pipe.
			while (p.StandardOutput.ReadLine() != null)
			{
				// Collect output to avoid buffer overflow
			}

			var errorOutput = p.StandardError.ReadToEnd();

			p.WaitForExit();

			var exitCode = p.ExitCode;

			// A non-zero exit code throws, carrying the exit code and the text written to standard
			// error.
			if (exitCode != 0)
			{
				throw new System.ComponentModel.Win32Exception(exitCode, errorOutput);
			}
		}
	}
}
