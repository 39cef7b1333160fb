/*
 * Defines the TwinCAT step of the instrument plan. It adds eleven items in a fixed order: TwinCAT
 * and its add-ons are installed first, then the installation is ended, the configuration is
 * copied, applied and started, and COM interaction is set up last. Its constants give the names of
 * the batch scripts, the configuration file and the library files, some of them as paths relative
 * to a folder.
 */
using DeployAgent.App.SensorLab.Twincat;
using DeployAgent.Core;
using DeployAgent.Utils;

namespace DeployAgent.App.SensorLab
{
    public class TwincatTask : SensorLabTask
    {
        /// <summary>
        /// These are bare file names; GetTwincatFile in TwincatTaskItem can resolve such a name
        /// under C:\MLG\Installers\TwinCAT\Win10 or \Win7.
        /// </summary>
        internal const string BAT_TWINCAT_2110_2045 = "1_TCat_2110_2045_norebootplay.bat";
        internal const string BAT_TWINCAT_2110_2254 = "1_TCat_2110_2254_norebootplay.bat";
        internal const string BAT_TWINCAT_2110_2307 = "1_TCat_2110_2307_norebootplay.bat";
        internal const string BAT_TWINCAT_ETHERNETIP = "2_TCethIPplay.bat";
        internal const string BAT_TWINCAT_VIRTUALCOM = "3_TCvirtCOMplay.bat";
        internal const string BAT_TWINCAT_MODBUSTCP = "4_TCTcModbusSrvplay.bat";
        internal const string CONFIG_MODBUSTCP = @"ModbusTCP\ModbusTCP_Config.xml";
        internal const string LIB_TWINCAT_MODBUSRTU = @"ModbusRTU\ModbusRTU.lib";
        internal const string LIB_TWINCAT_3964R = @"3964R_RK512\COMlib3964R_V2.lib";
        internal const string LIB_TWINCAT_RK512 = @"3964R_RK512\COMlibRK512_V2.lib";
        internal const string LIB_TWINCAT_COMlib = @"3964R_RK512\COMlibV2.lib";

        /// <summary>
        /// Folder name that GetTwincatFile places under DIR_INSTALLERS.
        /// </summary>
        internal const string FOLDER_TWINCAT = "TwinCAT";
        internal const string COMMON32 = "Common32";

        public TwincatTask(SensorLabPackage package)
            : base(package, "TwinCAT", "TwinCAT Compatibility")
        {
            TaskItems.Add(new TwincatInstallTwincatTaskItem(this));
            TaskItems.Add(new TwincatInstallEthernetIPTaskItem(this));
            TaskItems.Add(new TwincatInstallModbusTCPTaskItem(this));
            TaskItems.Add(new TwincatInstallModbusRTUTaskItem(this));
            TaskItems.Add(new TwincatInstall3964R_RK512TaskItem(this));
            TaskItems.Add(new TwincatInstallVirtualCOMDriverTaskItem(this));
            TaskItems.Add(new TwincatInstallEndInstallationTaskItem(this));
            TaskItems.Add(new TwincatConfigurationCopyTaskItem(this));
            TaskItems.Add(new TwincatConfigurationTaskItem(this));
            TaskItems.Add(new TwincatConfigurationStartTaskItem(this));
            TaskItems.Add(new TwincatConfigureCOMInteractionTaskItem(this));
        }
    }
}
