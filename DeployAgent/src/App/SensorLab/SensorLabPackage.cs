/*
 * Defines the SensorLab deployment package, which reads the machine type from the registry and
 * builds a different task plan for instrument, HMI and other machines. It also holds the product
 * names, installer files and C:\MLG and C:\TwinCAT paths that task items share. It lazily loads
 * the persisted TwinCAT progress flags, finds the include folder and embedded resources, and
 * builds the command line that resumes a task item after a reboot.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DeployAgent.App.SensorLab.HmiClient;
using DeployAgent.App.SensorLab.RemoteClient;
using DeployAgent.Core;
using DeployAgent.Logging;
using DeployAgent.Utils;
using Microsoft.Win32;

namespace DeployAgent.App.SensorLab
{
    public sealed class SensorLabPackage : Package
    {
        /// <summary>
        /// Product names, executables and MSI files for the service and the three client variants;
        /// the standard, HMI and remote clients share one executable name and differ only in
        /// display name and MSI.
        /// </summary>
        internal const string MLG_SERVICE_SERVICE = "MLGService";
        internal const string MLG_SERVICE_EXE = "Cynerix.MultilabGlobal.Service.Service.exe";
        internal const string MLG_SERVICE_PRODUCT = "MLGService";
        internal const string MLG_SERVICE_MSI = "Cynerix.MultilabGlobal.Service.Setup.msi";

        internal const string MLG_CLIENT_EXE = "Cynerix.MultilabGlobal.Wpf.Client.exe";
        internal const string MLG_CLIENT_PRODUCT = "MLGClient";
        internal const string MLG_CLIENT_MSI = "Cynerix.MultilabGlobal.Wpf.Client.Setup.msi";
        internal const string MLG_HMI_CLIENT_EXE = "Cynerix.MultilabGlobal.Wpf.Client.exe";
        internal const string MLG_HMI_CLIENT_PRODUCT = "MLGHmiClient";
        internal const string MLG_HMI_CLIENT_MSI = "Cynerix.MultilabGlobal.Wpf.HmiClient.Setup.msi";
        internal const string MLG_REMOTE_CLIENT_EXE = "Cynerix.MultilabGlobal.Wpf.Client.exe";
        internal const string MLG_REMOTE_CLIENT_PRODUCT = "MLGRemoteClient";
        internal const string MLG_REMOTE_CLIENT_MSI = "Cynerix.MultilabGlobal.Wpf.RemoteClient.Setup.msi";
        internal const string WSSTEELDRIVER_EXE = "wlsteeldrv.exe";
        internal const string TWINCAT_PROG = "TwinCAT";
        internal const string TWINCAT_PROG_ETHERNETIP = "TwinCAT EthernetIP Slave";
        internal const string TWINCAT_PROG_MODBUSTCP = "TwinCAT Modbus TCP Server";
        internal const string TWINCAT_PROG_MODBUSTCP_NewVersion = "Beckhoff TS6250 Modbus TCP Server";
        internal const string TWINCAT_PROG_VIRTUALCOM = "TwinCAT Virtual Serial COM Driver";
        internal const string TWINCAT_PROG_VIRTUALCOM_NewVersion = "Beckhoff TS6360 Virtual Serial COM Driver";
        internal const string SQL_Server_PROG = "Microsoft SQL Server";
        internal const string VGA_PROG = "Intel(R) Graphics Media Accelerator Driver";

        /// <summary>
        /// Registry path under HKLM from which ResolveMachineType reads the machine type value.
        /// </summary>
        internal const string REGKEY_SENSORLAB = @"SOFTWARE\Microsoft\Windows\CurrentVersion\HEN";

        internal const string DIR_SERVICE = @"C:\MLG\SERVICE\";
        internal const string DIR_INSTALLERS = @"C:\MLG\Installers\";
        internal const string DIR_CLIENT = @"C:\MLG\CLIENT\";
        internal const string DIR_PLC = @"C:\MLG\PLC\";
        internal const string DIR_ATE = @"C:\MLG\ATE\";
        internal const string DIR_DEBUG_TEAMVIEWER = @"C:\MLG\Debug Tools\TeamViewer\";
        internal const string DIR_DEBUG_TOOLS = @"C:\MLG\Debug Tools\";
        internal const string DIR_MLG = @"C:\MLG\";
        internal const string DIR_DEBUG = "Debug";
        internal const string TSMFILE_TWINCAT_2045 = @"C:\MLG\PLC\Tsm\MLG-Wired_2045.tsm";
        internal const string TSMFILE_TWINCAT_2254 = @"C:\MLG\PLC\Tsm\MLG-Wired_2254.tsm";
        internal const string TSMFILE_TWINCAT_GENERAL = @"C:\MLG\PLC\Tsm\MLG-Wired.tsm";
        internal const string PLCPROJECTFILE_RUNTIME_1 = @"C:\MLG\PLC\PLC\MultilabGlobal.pro";
        internal const string PLCPROJECTFILE_RUNTIME_2 = @"C:\MLG\PLC\PLC\MultilabGlobal_RT2.pro";
        internal const string TWINCATDRIVER = @"C:\TwinCAT\Io\TcRteInstall.exe";
        internal const string MODBUSTCPCONFIGEXE = @"C:\TwinCAT\TcModbusSrv\TcModbusSrvCfg.exe";
        internal const string AUTOIT_EXE = @"C:\Program Files\AutoIt3\AutoIt3.exe";
        internal const string TWINCAT_SYSTEM_MANAGER_EXE = @"C:\TwinCAT\IO\TCatSysManager.exe";
        internal const string TWINCAT_PLC_CONTROL_EXE = @"C:\TwinCAT\Plc\TCatPlcCtrl.exe";
        internal const string DEPLOY_AGENT_ZIP = @"C:\MLG\deploy\DeployAgent.zip";
        internal const string DEPLOY_AGENT_ZIP_CLIENT = @"C:\MLG\deploy\DeployAgent_Client.zip";
        internal const string PATH_SYSTEM_PROPERTIES = @"C:\TwinCAT\System.xml";
        internal const string SENSORLAB_USER = "HEN";
        internal const string FOLDER_INCLUDE_PLC = "PLC";
        internal const string FOLDER_INCLUDE_ATE = "ATE";

        /// <summary>
        /// The numeric values match the integer stored in the registry and parsed by
        /// ResolveMachineType; any other parsed integer is cast to an unnamed value.
        /// </summary>
        public enum MachineType
        {
            Instrument = 0,
            HMI = 1,
            Other = 2,
            Unknown = 3,
        }

        public static string TWINCATSERVICENAME = "TwinCAT System Service";

        private SensorLabProperties _properties;

        /// <summary>
        /// Builds the task list once, at construction, from the machine type; detection runs with
        /// logging on, so every package creation logs the detected type.
        /// </summary>
        public SensorLabPackage()
            : base("SensorLab", "Deploying iM² Sensor Lab™")
        {
            switch (ResolveMachineType(true))
            {
                // Instrument machines get the full plan in this fixed order: shutdown and
                // installer copying come before the network and TwinCAT setup, uninstall comes
                // before install, and clean-up runs last.
                case MachineType.Instrument:
                    Tasks.Add(new CompatibilityTask(this));
                    Tasks.Add(new ShutdownTask(this));
                    Tasks.Add(new CopyInstallersTask(this));
                    Tasks.Add(new NetworkTask(this));
                    Tasks.Add(new TwincatTask(this));
                    Tasks.Add(new UninstallTask(this));
                    Tasks.Add(new InstallTask(this));
                    Tasks.Add(new SensorlabSteelTask(this));
                    Tasks.Add(new CleanResourcesTask(this));
                    break;
                case MachineType.HMI:
                    Tasks.Add(new HmiClientTask(this));
                    break;
                case MachineType.Other:
                // Other, Unknown and any unnamed value read from the registry all fall through to
                // this branch and get only the remote client task.
                default:
                    Tasks.Add(new RemoteClientTask(this));
                    break;
            }
        }

        /// <summary>
        /// Restarts the agent after a reboot so that it resumes at the named task item; a negative
        /// flag, including the default -1, leaves out the -i argument. For example, taskItem
        /// "Install" with flag 2 gives -s -p -f ~\SensorLab.SensorLabPackage -t "Install" -i 2. The
        /// item name is quoted so that a name with spaces stays one argument.
        /// </summary>
        internal void RebootAndContinue(string taskItem, int taskItemFlag = -1)
        {
            if (taskItemFlag < 0)
            {
                string parameters = string.Format(@"-s -p -f ~\SensorLab.SensorLabPackage -t ""{0}""", taskItem);
                Logger.Instance.Log("Commandline parameters to restart installer: " + parameters, Priority.High, Severity.Information);
                Program.RebootAndContinue(parameters);
            }
            else
            {
                string parameters = string.Format(@"-s -p -f ~\SensorLab.SensorLabPackage -t ""{0}"" -i {1}", taskItem, taskItemFlag);
                Logger.Instance.Log("Commandline parameters to restart installer: " + parameters, Priority.High, Severity.Information);
                Program.RebootAndContinue(parameters);
            }
        }

        /// <summary>
        /// Finds an embedded resource named &lt;namespace&gt;.Manifest.Resources.&lt;name&gt; by
        /// case-insensitive exact match, so "setup.xml" matches "...Resources.Setup.XML". If
        /// nothing matches, indexing the empty array throws IndexOutOfRangeException. The caller
        /// owns the returned stream and must dispose it.
        /// </summary>
        internal Stream GetManifestResource(string name)
        {
            var packageType = typeof (SensorLabPackage);
            var assembly = Assembly.GetAssembly(packageType);
            string resourceName = assembly.GetManifestResourceNames().Where(r => string.Equals(r, packageType.Namespace + ".Manifest.Resources." + name, StringComparison.InvariantCultureIgnoreCase)).ToArray()[0];
            return assembly.GetManifestResourceStream(resourceName);
        }

        /// <summary>
        /// Returns the SensorLab subfolder of the IncludeFolder app setting. A relative setting is
        /// resolved against the startup folder, and the startup folder itself is returned if the
        /// result does not exist. For example, the setting "Include" gives
        /// &lt;startup&gt;\Include\SensorLab when that folder exists. A missing setting makes
        /// Path.Combine throw ArgumentNullException.
        /// </summary>
        public override string IncludeFolder
        {
            get
            {
                string f = Path.Combine(ConfigurationManager.AppSettings["IncludeFolder"], "SensorLab");
                if (!Path.IsPathRooted(f))
                {
                    f = Path.Combine(Application.StartupPath, f);
                }
                if (!Directory.Exists(f))
                {
                    f = Application.StartupPath;
                }
                return f;
            }
        }

        internal SensorLabProperties Properties
        {
            // Loaded on first access and cached for the lifetime of the package, so later changes
            // to System.xml on disk are not seen; a missing file yields default values.
            get { return _properties ?? (_properties = SensorLabProperties.Load(PATH_SYSTEM_PROPERTIES)); }
        }

        public static SensorLabPackage.MachineType ResolveMachineType()
        {
            return ResolveMachineType(false);
        }

        public static SensorLabPackage.MachineType ResolveMachineType(bool log)
        {
            // The result stays Other when the key is missing, the value is not an integer, or
            // reading fails; a missing HEN_Type value reads as "2", which is also Other.
            SensorLabPackage.MachineType type = SensorLabPackage.MachineType.Other;
            RegistryKey key = null;
            try
            {
                if (log) Logger.Instance.Log("Detecting machine type ..", Priority.High, Severity.Trace);
                // Opens the native registry view on 64-bit Windows so that a 32-bit process is not
                // redirected to the WOW6432Node copy of the key.
                RegistryView regView = (Environment.Is64BitOperatingSystem) ? RegistryView.Registry64 : RegistryView.Registry32;
                key = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, regView).OpenSubKey(SensorLabPackage.REGKEY_SENSORLAB, false);
                if (key != null)
                {
                    string s = key.GetValue("HEN_Type", "2").ToString();
                    int v = 0;
                    if (int.TryParse(s, out v))
                    {
                        // There is no range check here: a value such as 7 becomes an unnamed
                        // MachineType, and the constructor treats it like Other.
                        type = (SensorLabPackage.MachineType)v;
                    }
                }
            }
            catch
            {
                // Any exception, such as a denied registry read, is swallowed so that detection
                // never throws; the result stays Other.
                if (log) Logger.Instance.Log("Failure detecting machine type", Priority.High, Severity.Warning);
            }
            finally
            {
                // Closes the opened subkey whether or not the read succeeded.
                if (key != null)
                {
                    key.Close();
                }
            }
            if (log) Logger.Instance.Log("Machine type detected: " + type.ToString(), Priority.High, Severity.Notice);
            return type;
        }
    }
}
