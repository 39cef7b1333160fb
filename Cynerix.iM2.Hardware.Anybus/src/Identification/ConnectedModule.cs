/*
 * Immutable snapshot of an identified module: its type, network identifier, derived protocol,
 * serial number, firmware version and protocol-specific extra info.
 */
using Cynerix.iM2.Hardware.Anybus.Identification.ModuleInfo;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.Network;

namespace Cynerix.iM2.Hardware.Anybus.Identification
{
    internal struct ConnectedModule
    {
        internal ConnectedModule(ModuleType moduleType, UniqueModuleIdentifier moduleId, ProtocolType protocolType, string serialNumber,
          string firmwareVersion, IModuleInfo moduleSpecificInfo)
        {
            ModuleType = moduleType;
            ModuleId = moduleId;
            ProtocolType = protocolType;
            SerialNumber = serialNumber;
            FirmwareVersion = firmwareVersion;
            ModuleSpecificInfo = moduleSpecificInfo;
        }

        public ModuleType ModuleType { get; }
        public ProtocolType ProtocolType { get; }
        public UniqueModuleIdentifier ModuleId { get; }
        public string SerialNumber { get; }
        public string FirmwareVersion { get; }
        public IModuleInfo ModuleSpecificInfo { get; }

        public override string ToString()
        {
            // ModuleId is formatted as hex with an "h" suffix. ModuleSpecificInfo is null-checked
            // because a default struct leaves it null, and then nothing is appended.
            return $"Connected module: {ProtocolType} {ModuleType} (ID: {ModuleId:X}h, serial number: {SerialNumber}, firmware: {FirmwareVersion}) {ModuleSpecificInfo?.GetInfo()}";
        }
    }
}
