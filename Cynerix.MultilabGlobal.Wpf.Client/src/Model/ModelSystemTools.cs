using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;
using Cynerix.MultilabGlobal.Wpf.Client.View.Windows;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    /// <summary>
    /// The system tools: reboot the instrument, the remote client list, PIN change, the wireless
    /// firmware update, and the Windows programs for software update, database administration and
    /// touch screen calibration.
    /// </summary>
    public class ModelSystemTools : ModelBase
    {
        /// <summary>The update program installed beside the client.</summary>
        private const string SoftwareUpdater = "DeployAgent.exe";

        /// <summary>The SQL Server management program.</summary>
        private const string DatabaseAdministration = "Ssms.exe";

        public void Reboot()
        {
            Utils.RebootMachine();
        }

        public void GetRemoteClientConnections(Page page)
        {
            LightBoxUtils.ShowWindow(new WindowClientConnectionMonitor(), page);
        }

        public void ChangePin(Page page)
        {
            LightBoxUtils.ShowWindow(new WindowChangePin(), page);
        }

        public void UpdateFirmware()
        {
            LightBoxUtils.ShowWindow(new WindowWirelessFirmwareUpdate(), null);
        }

        public void UpdateSoftware()
        {
            Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SoftwareUpdater));
        }

        public void DatabaseAdminTool()
        {
            Process.Start(DatabaseAdministration);
        }

        /// <summary>Starts the calibration program of whichever touch screen driver is installed.</summary>
        public void InternalTouchScreenCalibration()
        {
            string calibration = new[]
            {
                TouchScreenDrivers.PATH_TOUCHSCREEN_DRIVER_DMCCTRL,
                TouchScreenDrivers.PATH_TOUCHSCREEN_DRIVER_AUTO4PTSCAL,
                TouchScreenDrivers.PATH_TOUCHSCREEN_DRIVER_TOUCHKIT
            }.FirstOrDefault(File.Exists);
            if (calibration != null)
                Process.Start(calibration);
        }

        /// <summary>Opens the Windows desktop and ends the client.</summary>
        public void ExitToOperatingSystem()
        {
            Process.Start("explorer.exe");
            App.Current.Shutdown();
        }
    }
}
