/*
 * Declares the single Accept operation of a wireless steel module state.
 */
using Cynerix.iM2.Wireless.CommandParser;

namespace Cynerix.iM2.Wireless.Driver.Modules.State.WirelessSteelModuleState
{
    internal interface IWirelessSteelModuleState
    {
        void Accept();
    }
}
