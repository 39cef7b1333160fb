/*
 * Contract for fetching info about the module with a given unique identifier.
 */
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.Network;

namespace Cynerix.iM2.Hardware.Anybus.Identification.ModuleInfo
{
    internal interface IModuleInfoCollector
    {
        IModuleInfo RetrieveModuleInfo(UniqueModuleIdentifier moduleId);
    }
}
