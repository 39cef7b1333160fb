/*
 * Contract for checking a connected module against the active configuration; the check returns no
 * value.
 */
using Cynerix.iM2.Hardware.Anybus.Configurations;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Identification
{
    internal interface IModuleValidator
    {
        void Validate(ConnectedModule connectedModule, IAnybusModuleConfiguration activeConfiguration);
    }
}
