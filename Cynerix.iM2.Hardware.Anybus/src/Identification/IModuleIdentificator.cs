/*
 * Declares a single-method contract whose implementations return a ConnectedModule describing the
 * attached module.
 */
using Cynerix.iM2.Hardware.Anybus.Communication;
using Cynerix.iM2.Hardware.Anybus.Communication.Protocol;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.Contracts;
using Cynerix.iM2.Hardware.Anybus.Configurations;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.Network;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Identification
{
    /// <summary>
    /// Identify takes no arguments, so any port or session it needs must be held by the
    /// implementing instance.
    /// </summary>
    internal interface IModuleIdentificator
    {
        /// <summary>
        /// Queries the connected module and returns its identification.
        /// </summary>
        ConnectedModule Identify();
    }
}
