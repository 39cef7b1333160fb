/*
 * Task item that obtains the device hardware id from HardwareIdGenerator and writes it as a string
 * value in the registry view that matches the OS bitness. Any failure is logged and rethrown, so
 * the owning Task's StopRunning handler rethrows it and the remaining items do not run.
 */
using DeployAgent.Logging;
using DeployAgent.Logging.Adapter;
using Cynerix.MultilabGlobal.Licensing.Generators;
using Microsoft.Win32;
using System;
using System.Security.Cryptography;

namespace DeployAgent.App.SensorLab
{
    /// <summary>
    /// Generates HardwareId of the device and save it to Windows registry (HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\HEN)
    /// </summary>
    class HardwareIdTaskItem : SensorLabTaskItem
    {
        public HardwareIdTaskItem(SensorLabTask task)
            : base(task, "Identify HardwareId", "Identify HardwareId of the device")
        {
        }

        protected override void DoRun()
        {
            try
            {
                HardwareIdGenerator generator = new HardwareIdGenerator();

                // TryGetHardwareId reports failure through result.Success rather than throwing;
                // here that failure is logged and turned into an exception so DoRun fails.
                var result = generator.TryGetHardwareId();
                if (!result.Success)
                {
                    Logger.Instance.Log(result.Exception, Logging.Priority.High, Logging.Severity.Error);

                    throw new InvalidOperationException($"Unable to retrieve HardwareId: {result.ExceptionMessage}");
                }

                var hardwareId = result.HardwareId;

                string keyName = "License_HardwareId";

                // Choosing the view from Is64BitOperatingSystem makes a 32-bit process on 64-bit
                // Windows write to the 64-bit registry rather than the redirected WOW6432Node
                // branch.
                RegistryView view = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
                // OpenSubKey opens the key writable and returns null when it does not exist, in
                // which case SetValue below throws and the catch logs and rethrows.
                var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view).OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\HEN", true);

                key.SetValue(keyName, hardwareId, RegistryValueKind.String);

                Logger.Instance.Log($"Updated registry key '{keyName}' with hardwareId '{hardwareId}'", Logging.Priority.High, Logging.Severity.Error);
            }
            catch (Exception e)
            {
                Logger.Instance.Log($"Unable to save HardwareId to registry", e, Logging.Priority.High, Logging.Severity.Error);
                // A bare throw keeps the original stack trace for RunnableBase.Run, which reports
                // it through StopRunning.
                throw;
            }
        }
    }
}
