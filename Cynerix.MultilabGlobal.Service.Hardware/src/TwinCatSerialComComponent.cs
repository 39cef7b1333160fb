using System;
using System.Collections.Generic;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.Hardware;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Data = Cynerix.MultilabGlobal.Service.General.DataEntities;

namespace Cynerix.MultilabGlobal.Service.Hardware.Components
{
    /// <summary>
    /// Component to monitor the hardware status of the TwinCat Serial Com.
    /// </summary>
    [HardwareComponentDirective(Type = HardwareComponentType.TwinCatSerialCom)]
    public class TwinCatSerialComComponent : TwinCatComponentBase
    {
        private const string PROCESS_NAME = "TcEL60xxStartSync.exe";

        /// <summary>
        /// Gets the name of the product as it is registered in the windows registry.
        /// </summary>
        /// <value>The name of the product.</value>
        protected override string ProductName
        {
            get
            {
                // for windows versions before windows 10
                if (!OSHelper.IsWindows10())
                {
                    // The registry product name differs by OS, so install detection looks up the
                    // TwinCAT name on releases before Windows 10.
                    return "TwinCAT Virtual Serial COM Driver";
                }
                // for windows 10
                else
                {
                    return "Beckhoff TS6360 Virtual Serial COM Driver";
                }
            }
        }

        /// <summary>
        /// Gets the state of the operational.
        /// </summary>
        /// <returns></returns>
        protected override OperationalState GetOperationalState()
        {
            // Process names can be matched with or without the ".exe" suffix, so both spellings
            // are queried and the hits are combined. Finding either one counts as running.
            var processList = new List<System.Diagnostics.Process>();
            var foundProcess = System.Diagnostics.Process.GetProcessesByName(PROCESS_NAME);

            if (foundProcess != null && foundProcess.Length > 0)
            {
                processList.AddRange(foundProcess);
            }

            // For example, "TcEL60xxStartSync.exe" becomes "TcEL60xxStartSync".
            foundProcess = System.Diagnostics.Process.GetProcessesByName(PROCESS_NAME.Replace(".exe", string.Empty));
            if (foundProcess != null && foundProcess.Length > 0)
            {
                processList.AddRange(foundProcess);
            }

            if (processList.Count > 0)
            {
                return OperationalState.Operational;
            }

            return OperationalState.RestartRequired;
        }

        /// <summary>
        /// Gets a value indicating whether the curernt communication setting is using the component ...
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns></returns>
        protected override bool GetInUse(Data.SettingsDetails settings)
        {
            try
            {
                // The component is in use when any place input is wired or any active RS232
                // setting exists. A null anywhere in the chain is caught below and read as not in
                // use.
                return settings.BasicInstrumentSetup.PlaceInputSettings.Where(p => p.Value.DataSource.PlaceInputPreset.WiredWireless == Service.General.Place.PlaceType.Wired).Count() > 0
                    || settings.CommunicationSettings.ToList().FindAll(c => c.CommunicationType == Service.General.Enums.CommunicationType.Serial && c.IsActive == true).Count > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the version features are compatible.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns></returns>
        protected override bool GetVersionFeaturesAreCompatible(Data.SettingsDetails settings)
        {
            try
            {
                // new Version throws on a null or malformed SoftwareVersion. The outer catch turns
                // that into incompatible.
                var sysmanVersion = new Version(SoftwareVersion);
                var fixedVersion = new Version("1.18.0");

                // only TwinCAT Systemmanager 1.18+ supports the 7+E+2 settings
                if (sysmanVersion < fixedVersion)
                {
                    // Only versions below 1.18.0 are checked; newer versions are always
                    // compatible. For example, "1.12.3" is checked and "1.18.0" passes straight
                    // through.
                    try
                    {
                        var serialSettings = settings.CommunicationSettings.ToList().FindAll(c => c.CommunicationType == Service.General.Enums.CommunicationType.Serial && c.IsActive == true);
                        foreach (var setting in serialSettings)
                        {
                            // A DetailSettings that is not a SerialSetting gives null here; the
                            // dereference then throws and the inner catch reports incompatible.
                            var detail = setting.DetailSettings as Data.SerialSetting;

                            // check if any user settings uses these features ...
                            if (detail.BaudRateId <= 150)
                            {
                                return false;
                            }

                            // Seven data bits with ParityId 0 and StopBitId 1 or 2 is the
                            // combination the comment above calls 7+E+2.
                            if ((detail.DataBit == 7 && detail.ParityId == 0 && detail.StopBitId == 1) || (detail.DataBit == 7 && detail.ParityId == 0 && detail.StopBitId == 2))
                            {
                                return false;
                            }
                        }
                    }
                    catch
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
