/*
 * Contract for mapping a unique module identifier to the fieldbus protocol it carries.
 */
using Cynerix.iM2.Hardware.Anybus.Communication;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.Network;

namespace Cynerix.iM2.Hardware.Anybus.Identification
{
    internal interface IProtocolIdentifier
    {
        ProtocolType Identify(UniqueModuleIdentifier moduleIdentifier);
    }
}
