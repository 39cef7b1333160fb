/*
 * Configures an installed TwinCAT system in four parts: a network driver installed by sending
 * keystrokes to its installer, properties set through an AutoIt script, PLC runtime registry
 * values and, outside Windows 10, the Modbus TCP configuration XML. Execute waits for the TwinCAT
 * service and then runs the driver, properties and runtime steps. It skips those three when the
 * command line shows this item resuming with the TC activation flag. Execute always ends by
 * calling RebootAndContinue. The driver and properties steps persist their own flags to
 * C:\TwinCAT\System.xml, so once set they are skipped on later runs.
 */
using Cynerix.MultilabGlobal.Service.General.Dialogs;
using Cynerix.MultilabGlobal.Service.General.Utils;
using DeployAgent.Logging;
using DeployAgent.Utils;
using DeployAgent.View;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Linq;

namespace DeployAgent.App.SensorLab.Twincat
{
    public class TwincatConfigurationTaskItem : TwincatTaskItem
    {
        internal const string NAME = "Twincat configuration";
        /// <summary>
        /// Compared with Commandline.TaskItemFlag in HasRebootedFromHRESULT to recognise a resumed
        /// run.
        /// </summary>
        internal const int FLAG_TC_ACTIVATION = 1;
        /// <summary>
        /// Destination of the Modbus configuration XML; ConfigureModbusTCP replaces any existing
        /// file there.
        /// </summary>
        internal const string TARGETXML = "C:\\TwinCAT\\TcModbusSrv\\ModbusTCP_Config.xml";

        public TwincatConfigurationTaskItem(TwincatTask task) : base(task, NAME, "Configuring TwinCAT") { }

        /// <summary>
        /// TwincatConfigurationCopyTaskItem clears this flag when the stored version is not newer
        /// than the agent, which makes this item run again.
        /// </summary>
        public override bool ShouldRun()
        {
            // only check for this one: check for one of the others makes no sense
            return !Task.Package.Properties.TwincatConfigured;
        }

        /// <summary>
        /// The service wait comes first so the driver installer and registry edits find TwinCAT
        /// running, and RebootAndContinue comes last so the flags saved by each step are already
        /// written.
        /// </summary>
        public override void Execute()
        {
            // wait until TwinCAT Service is running
            ProcessHelper.WaitForWindowsServiceRunning(SensorLabPackage.TWINCATSERVICENAME, TimeSpan.FromSeconds(20));

            // check for flag going through a system restart
            if (!HasRebootedFromHRESULT())
            {
                // wait for 10 seconds to let the TC service actually start this asynchronously
                Thread.Sleep(TimeSpan.FromSeconds(10));

                // install net driver (optional)
                InstallTwincatNetDriver();

                // configure twincat properties in registry
                ConfigureTwincatProperties();

                // configure twincat PLCRuntime in registry
                ConfigureTwincatPLCRuntimes();
            }

            // configure Modbus TCP (not on Windows 10)
            if (!OSHelper.IsWindows10())
            {
                // Runs on resumed and fresh runs alike; on Windows 10 both this and the properties
                // save are skipped.
                ConfigureModbusTCP();

                Task.Package.Properties.Save("C:\\TwinCAT\\System.xml");
                Logger.Instance.Log("TwinCAT System Properties saved", Priority.Low, Severity.Trace);
            }

            // reboot to flag success in configuring twincat
            Task.Package.RebootAndContinue("Configuring PLC / TSM", -1);
        }

        /// <summary>
        /// True only when the command line carries flag 1 and names this item as the origin, e.g.
        /// TaskItemFlag 1 with TaskItemFrom "Twincat configuration"; Execute then skips the sleep,
        /// driver, properties and runtime steps.
        /// </summary>
        private bool HasRebootedFromHRESULT()
        {
            // used to check if a flag for TC activation has been set
            return Commandline.TaskItemFlag == FLAG_TC_ACTIVATION && Commandline.TaskItemFrom == Name;
        }

        /// <summary>
        /// Acts only when three conditions hold: the driver flag is unset, a product with display
        /// name TwinCAT is installed, and there is exactly one interface named EtherCAT and exactly
        /// one named LAN. Success means GetNumberOfTwinCATNetAdapters returns exactly 2 after the
        /// two keystroke passes. After one automatic retry the user is asked to take over, and
        /// answering No aborts with ApplicationException.
        /// </summary>
        private void InstallTwincatNetDriver()
        {
            // check if twincat is installed and you have a 3 port network card
            var twincatInstalled = ProductManager.FindProducts().Where(x => string.Equals("TwinCAT", x.DisplayName, StringComparison.OrdinalIgnoreCase)).Count() > 0;
            var interfaces = Netsh.GetNetInterfaces();
            // Interface names are compared case-sensitively, and a second EtherCAT or LAN
            // interface makes this false.
            var threePortNetworkCard = interfaces.Where(x => x.InterfaceName.Equals(@"EtherCAT")).Count() == 1 && interfaces.Where(x => x.InterfaceName.Equals(@"LAN")).Count() == 1;

            // value here might be incorrect if uninstalled manually ..
            if (!Task.Package.Properties.TwincatNetDriverInstalled & twincatInstalled & threePortNetworkCard)
            {
                Logger.Instance.Log("Installing TwinCAT net driver ..", Priority.Low, Severity.Trace);

                // Route: 2x down
                ExecuteNetworkDriverInstall(2);

                // Route: 1x up before configuration
                ExecuteNetworkDriverInstall(3);

                // ensure it has been properly installed
                var count = GetNumberOfTwinCATNetAdapters();
                // Any count other than 2, higher or lower, triggers the retry.
                if (count != 2)
                {
                    // retry once
                    Logger.Instance.Log("TwinCAT net driver failed to install properly: trying again ..", Priority.Medium, Severity.Warning);

                    // Route: 2x down
                    ExecuteNetworkDriverInstall(2);

                    // Route: 1x up before configuration
                    ExecuteNetworkDriverInstall(3);

                    // ensure it is now properly installed or throw the exception
                    count = GetNumberOfTwinCATNetAdapters();
                    if (count != 2)
                    {
                        Logger.Instance.Log("TwinCAT net driver failed to install properly (attempt 2): manual override required", Priority.High, Severity.Warning);
                        if (Prompt.Popup("The TwinCAT net driver could not be installed automatically. Do you wish to manually install the driver ? Press Yes to take over manual control. Press No to cancel installation.",
                            "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
                        {
                            throw new ApplicationException("Installation was aborted by the user.");
                        }

                        // wait until the user manually installed the driver
                        try
                        {
                            // The installer is started without any keystrokes and the thread
                            // blocks until the user closes it, so the selection is made by hand.
                            var process = new Process { StartInfo = { FileName = @"C:\TwinCAT\Io\TcRteInstall.exe" } };
                            process.Start();
                            process.WaitForExit();

                            count = GetNumberOfTwinCATNetAdapters();
                            if (count != 2)
                            {
                                // This exception is caught just below and rewrapped, so callers
                                // see the "Failure installing net drivers manually" prefix.
                                throw new InvalidOperationException(count + " drivers got installed instead of 2");
                            }
                        }
                        catch (Exception ex)
                        {
                            throw new InvalidOperationException("Failure installing net drivers manually: "+ex.Message, ex);
                        }
                    }
                }

                // remember personalisation
                Task.Package.Properties.TwincatNetDriverInstalled = true;

                // save persistund data
                Task.Package.Properties.Save("C:\\TwinCAT\\System.xml");

                // log success
                Logger.Instance.Log("TwinCAT net driver installed", Priority.Low, Severity.Debug);
            }
        }

        /// <summary>
        /// Launches TcRteInstall.exe and drives its window with SendKeys in this order: Tab, the
        /// Down key pressed down times, Shift+Tab, Space to toggle the highlighted entry, then
        /// Alt+F4 to close the window. With down 2 the fixed waits are 0.5 s + 0.2 s + 2×0.2 s +
        /// 0.2 s + 1 s = 2.3 s, plus 0.2 s more when a window was brought forward.
        /// </summary>
        private void ExecuteNetworkDriverInstall(int down)
        {
            var delay = TimeSpan.FromMilliseconds(200);

            // check for TCAT net driver availability
            string path = @"C:\TwinCAT\Io\TcRteInstall.exe";
            if (!File.Exists(path))
                throw new FileNotFoundException("TwinCAT Network Driver could not be found on location " + path + ". Is TwinCAT installed correctly?");

            // start install with ui open
            try
            {
                var proc = new Process();
                proc.StartInfo.FileName = path;
                proc.Start();
                // WaitForInputIdle throws for a process without a graphical interface, and the
                // catch below turns that into an IOException.
                proc.WaitForInputIdle();
                Thread.Sleep(500); // need to wait to receive window given by process
                

                // find window and bring to front
                var windows = WindowHelper.GetVisibleWindows().Where(w => w.ProcessId == proc.Id);
                // SendKeys goes to the foreground window, so the first visible window of the new
                // process is brought forward; when none is found the keys go to whichever window
                // has focus.
                var windowArray = windows as WindowAdapter[] ?? windows.ToArray();
                if (windowArray.Length != 0)
                {
                    windowArray[0].BringToFront();
                    Thread.Sleep(200);
                }

                // change focus to the first element
                SendKeys.SendWait("{TAB}");
                Thread.Sleep(delay);

                // move down in the list
                for (int i = 0; i < down; i++)
                {
                    SendKeys.SendWait("{DOWN}");
                    Thread.Sleep(delay);
                }

                // set the focus to the spacebar input field
                SendKeys.SendWait("+{TAB}");
                Thread.Sleep(delay);

                // toggle the selected entry
                SendKeys.SendWait(" ");

                // install is done using the OK button- have to emulate this here by hiting alt+F4
                SendKeys.SendWait("%{F4}");
                Thread.Sleep(TimeSpan.FromSeconds(1));
            }
            catch (Exception ex)
            {
                // Win32 errors are rethrown with their native error code kept; every other
                // exception becomes an IOException with the original as inner exception.
                var win32ex = ex as Win32Exception;
                if (win32ex == null)
                    throw new IOException(string.Format("Failure opening TwinCAT Network Driver: {0}", ex.Message), ex);

                throw new Win32Exception(win32ex.NativeErrorCode, string.Format("Failure opening TwinCAT Network Driver: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Counts adapters whose interface description contains TwinCAT, case-sensitively; the
        /// driver steps treat exactly 2 as installed.
        /// </summary>
        private int GetNumberOfTwinCATNetAdapters()
        {
            // check for twincat installed network cards
            int result = 0;
            var networkAdapters = new List<NetworkAdapter>(NetworkManager.GetNetworkAdapters());
            foreach (NetworkAdapter networkAdapter in networkAdapters)
            {
                if (networkAdapter.NetworkInterface.Description.Contains("TwinCAT"))
                {
                    result++;
                }
            }
            return result;
        }

        /// <summary>
        /// Gated on TwincatPropertiesSet. It extracts the embedded TC_Properties_noPLC.au3 script
        /// to a temp path, runs it with AutoIt, then sets and saves the flag. A missing AutoIt
        /// executable or resource throws before anything runs.
        /// </summary>
        private void ConfigureTwincatProperties()
        {
            if (!Task.Package.Properties.TwincatPropertiesSet)
            {
                Logger.Instance.Log("Configuring TwinCAT properties ..", Priority.Low, Severity.Trace);

                // check if autoit is installed
                string autoIt = @"C:\Program Files\AutoIt3\AutoIt3.exe";
                if (!File.Exists(autoIt))
                    throw new System.IO.FileNotFoundException("AutoIt is not installed. Unable to find "+autoIt);

                // location
                string resourceName = "TC_Properties_noPLC.au3";
                string path = null;

                // create file
                try
                {
                    path = Program.GetTempPath(resourceName, Task.Package.GetManifestResource(resourceName));
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException("Failure loading resource "+resourceName+" from the manifest: "+ex.Message, ex);
                }

                // execute file
                try
                {
                    // The finally below deletes the temporary script whether AutoIt succeeds or
                    // fails; a failed extraction throws before this try, so no cleanup is
                    // attempted then.
                    ProcessHelper.RunProcess(autoIt, path);
                }
                catch (Exception ex)
                {
                    var win32ex = ex as Win32Exception;
                    if (win32ex == null)
                        throw new IOException(string.Format("Failure configuring TwinCAT properties: {0}", ex.Message), ex);

                    throw new Win32Exception(win32ex.NativeErrorCode, string.Format("Failure configuring TwinCAT properties: {0}", ex.Message));
                }
                finally
                {
                    FolderHelper.TryDeleteFile(path);
                }
                
                // remember personalisation
                Task.Package.Properties.TwincatPropertiesSet = true;

                // save persistund data
                Task.Package.Properties.Save("C:\\TwinCAT\\System.xml");

                // log success
                Logger.Instance.Log("TwinCAT properties configured", Priority.Low, Severity.Debug);
            }
        }

        /// <summary>
        /// Registry backup file written by ConfigureTwincatPLCRuntimes, rebuilt from the local
        /// application data folder on each read.
        /// </summary>
        private string ExportLocation
        {
            get
            {
                return Path.Combine(FolderHelper.GetFolder(Environment.SpecialFolder.LocalApplicationData), "PLCRunTime.reg");
            }
        }

        /// <summary>
        /// Exports the PLC registry key as a backup and sets NumberOfRunTimeSystems to 2. It then
        /// sets LoadBootPrjRetainData1 and 2 to 1 and deletes the retain values above 2, up to the
        /// old count. An old count of 4 sets values 1 and 2 and deletes 3 and 4 if present, while
        /// an old count of 2 or less deletes nothing. Without a persisted flag it repeats on every
        /// non-resumed run. Any failure, including a missing key, becomes
        /// InvalidOperationException, and the key is closed in finally.
        /// </summary>
        private void ConfigureTwincatPLCRuntimes()
        {
            RegistryKey key = null;

            try
            {
                // backup registry entry
                key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Beckhoff\\TwinCAT\\Plc\\", true);
                if (key == null)
                    throw new InvalidDataException("Failure locating PLC registry key");

                // store current key
                if (File.Exists(ExportLocation))
                    File.Delete(ExportLocation);
                // Any previous backup is deleted first, so the file holds only the state read on
                // this run.
                RegistryHelper.ExportKey(key.Name, ExportLocation);

                // get current amount runtime systemps
                int currentValue = 0;
                int newValue = 2;
                // A missing or non-numeric value leaves currentValue at 0, so the delete loop
                // below does nothing.
                int.TryParse(key.GetValue("NumberOfRunTimeSystems", 0).ToString(), out currentValue);

                // adjus amount
                key.SetValue("NumberOfRunTimeSystems", newValue, RegistryValueKind.DWord);

                // change loading behaviour
                for (int i = 1; i <= newValue; i++)
                {
                    key.SetValue(String.Format("LoadBootPrjRetainData{0}", i), 1, RegistryValueKind.DWord);
                }
                // delete extra values
                for (int i = newValue + 1; i <= currentValue; i++)
                {
                    string name = String.Format("LoadBootPrjRetainData{0}", i);
                    if (key.GetValueNames().Contains(name))
                        key.DeleteValue(name);
                }

                // log success
                Logger.Instance.Log("PLC Runtime(s) configured", Priority.Low, Severity.Debug);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Failure configuring PLC Runtime(s): " + ex.Message, ex);
            }
            finally
            {
                if (key != null)
                    key.Close();
            }
        }

        /// <summary>
        /// Requires both the Modbus configuration tool and the packaged ModbusTCP_Config.xml to
        /// exist, then replaces TARGETXML with a copy of the packaged XML.
        /// </summary>
        private void ConfigureModbusTCP()
        {
            // location
            var path = @"C:\TwinCAT\TcModbusSrv\TcModbusSrvCfg.exe";

            // locate config file
            var configFile = GetTwincatFile(@"ModbusTCP\ModbusTCP_Config.xml");
            var targetFolderXml = TARGETXML;
            Logger.Instance.Log("TwinCAT ModbusTCP Config path: " + configFile, Priority.Low, Severity.Information);

            // validate file existence
            if (!File.Exists(path))
                throw new FileNotFoundException("TwinCAT Modbus Configuration Exe could not be found on location " + path);

            // validate file existence
            if (!File.Exists(configFile))
                throw new FileNotFoundException("TwinCAT Modbus Configuration Xml could not be found on location " + configFile);


            // replace old file
            try
            {
                FileInfo fileInfoToDelete = new FileInfo(targetFolderXml);
                if (fileInfoToDelete.Exists)
                {
                    // A read-only file cannot be deleted, and File.Copy below does not overwrite,
                    // so the old file is made writable and removed first.
                    if (fileInfoToDelete.IsReadOnly)
                    {
                        fileInfoToDelete.IsReadOnly = false;
                    }

                    fileInfoToDelete.Delete();
                }

                File.Copy(configFile, targetFolderXml);
            }
            catch (Exception ex)
            {
                var win32ex = ex as Win32Exception;
                if (win32ex == null)
                    throw new IOException(string.Format("Failure copying TwinCAT Modbus Configuration XML: {0}", ex.Message), ex);

                throw new Win32Exception(win32ex.NativeErrorCode, string.Format("Failure copying TwinCAT Modbus Configuration XML: {0}", ex.Message));
            }
        }
    }
}
