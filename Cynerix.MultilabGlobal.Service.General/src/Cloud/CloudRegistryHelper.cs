/*
 * Reads, and creates when absent, GUID identifiers stored as string values under one HKLM subkey:
 * one device id and one station id per place. Both getters first call GetSensorlabKey, which opens
 * the subkey, creating it if it is missing, and caches the handle in _sensorlabKey for later calls
 * on the same instance. A missing value is written through a separate writable handle, then read
 * back through the cached handle and parsed. GetLocalMachineKey picks the 64-bit registry view on
 * any 64-bit OS, so 32-bit and 64-bit processes read and write the same values.
 */
using System;
using Microsoft.Win32;

namespace Cynerix.MultilabGlobal.Service.General.Cloud
{
    public class CloudRegistryHelper
    {
        private static readonly string SensorlabSubKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\HEN\Sensorlab";
        private static readonly string DeviceId = @"EnvisionDeviceId";
        /// <summary>
        /// The place enum's integer fills the placeholder, so a place whose value is 2 gives the
        /// value name "EnvisionStationId_2".
        /// </summary>
        private static readonly string StationId = @"EnvisionStationId_{0}";

        private RegistryKey _sensorlabKey;

        public Guid GetCloudDeviceId()
        {
            // This call must come before the null check below, because that check reads the field
            // this call fills.
            RegistryKey sensorlabKey = GetSensorlabKey();
            if (_sensorlabKey.GetValue(DeviceId) == null)
            {
                // OpenSubKey correct used, this registry key already exists
                GetLocalMachineKey().OpenSubKey(SensorlabSubKey, true).SetValue(DeviceId, Guid.NewGuid(), RegistryValueKind.String);
            }

            // A stored value that does not parse as a GUID yields Guid.Empty instead of an
            // exception. A freshly written GUID is saved in its string form, so it parses back.
            Guid deviceId;
            var found = Guid.TryParse(sensorlabKey.GetValue(DeviceId).ToString(), out deviceId);

            return found ? deviceId : Guid.Empty;
        }
        public Guid GetCloudStationId(Cynerix.MultilabGlobal.Service.General.Place.Places place)
        {
            RegistryKey sensorlabKey = GetSensorlabKey();
            // Each place gets its own value name, so every place keeps its own station GUID.
            string stationIdKey = string.Format(StationId, (int)place);
            if (_sensorlabKey.GetValue(stationIdKey) == null)
            {
                // OpenSubKey correct used, this registry key already exists
                GetLocalMachineKey().OpenSubKey(SensorlabSubKey, true).SetValue(stationIdKey, Guid.NewGuid(), RegistryValueKind.String);
            }

            Guid stationId;
            var found = Guid.TryParse(sensorlabKey.GetValue(stationIdKey).ToString(), out stationId);

            return found ? stationId : Guid.Empty;
        }

        private RegistryKey GetSensorlabKey()
        {
            // Returns the cached handle, so the key is opened at most once per instance. When the
            // key already exists it is opened read-only, which is why writes go through a separate
            // OpenSubKey(..., true).
            if (_sensorlabKey != null)
                return _sensorlabKey;

            var localMachineKey = GetLocalMachineKey();
            // CurrentVersion registry key always exists...
            _sensorlabKey = localMachineKey.OpenSubKey(SensorlabSubKey) ?? localMachineKey.CreateSubKey(SensorlabSubKey);

            return _sensorlabKey;
        }

        private static RegistryKey GetLocalMachineKey()
        {
            if (Environment.Is64BitProcess)
                return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);

            if (Environment.Is64BitOperatingSystem)
                // Sensorlab software is a 32-bit version. CloudRegistry has to be saved in the 64bit system.
                return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);

            // Only a 32-bit OS reaches this line, and there the 32-bit view is the only one.
            return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
        }
    }
}
