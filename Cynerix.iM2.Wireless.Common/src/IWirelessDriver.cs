using System;
using System.Collections.Generic;

using Cynerix.iM2.Wireless.Common.Modules;
using Cynerix.iM2.Wireless.Common.Communication;

namespace Cynerix.iM2.Wireless.Common
{
    /// <summary>
    /// Describes a failure of an command.
    /// </summary>
    public enum CommandFailure
    {
        /// <summary>
        /// The response of the command was not expact at the moment when the response was received.
        /// </summary>
        UnexpectedResponse,
        /// <summary>
        /// The response indicated a failure that could not take place because of a defect in the module.
        /// </summary>
        InvalidResponseCode,
        /// <summary>
        /// The response indicated that the module is in a different state than expected. 
        /// This might indicate that the response did not succeed. 
        /// But keep in mind that the response code is checked first, 
        /// meaning that the command could still succeed but verify that to be sure.
        /// </summary>
        InvalidSequenceNumber
    }

    /// <summary>
    /// The driver interface to be used with wireless modules.
    /// Use the <see cref="WirelessDriverFactory"/> to obtain an instance of the driver.
    /// </summary>
    public interface IWirelessDriver : IDisposable
    {
        /// <summary>
        /// Gets the unique id for the driver.
        /// If the driver is in server mode, then it will also be reflected in the modules in the network.
        /// See the <see cref="NetworkSettingsParameters.PanId"/> for details.
        /// </summary>
        Guid ID { get; }

        /// <summary>
        /// The PAN ID to use.
        /// </summary>
        [Obsolete("This will be removed in a future release and no longer be supported; use NonVolatilePanId as soon as possible.")]
        byte VolatilePanId { get; set; }

        /// <summary>
        /// The non-volatile PAN ID to use.
        /// </summary>
        byte NonVolatilePanId { get; set; }

        /// <summary>
        /// The random back off time to use.
        /// </summary>
        RandomBackOff RandomBackOff { get; set; }

        /// <summary>
        /// Gets if the driver is disposed.
        /// </summary>
        bool IsDisposed { get; }

        /// <summary>
        /// Gets the list with all modules that are detected to be lost.
        /// </summary>
        List<LostModuleInformation> LostModules { get; set; }

        /// <summary>
        /// This event is trigered when a grey (heat) module is found.
        /// </summary>
        event Action<IGreyModule> NewGreyModule;

        /// <summary>
        /// This event is trigered when an orange (lance) module is found.
        /// </summary>
        event Action<IOrangeModule> NewOrangeModule;

        /// <summary>
        /// This event is trigered when a red (converter) module is found.
        /// </summary>
#pragma warning disable S1133 // Deprecated code should be removed
        [Obsolete("Red modules are no longer supported.")]
#pragma warning restore S1133 // Deprecated code should be removed
        event Action<IRedModule> NewRedModule;

        /// <summary>
        /// This event is trigered when a blue (ppf) module is found.
        /// </summary>
#pragma warning disable S1133 // Deprecated code should be removed
        [Obsolete("Blue modules are no longer supported.")]
#pragma warning restore S1133 // Deprecated code should be removed
        event Action<IBlueModule> NewBlueModule;

        /// <summary>
        /// This event is trigered when a cast (cast module) module is found.
        /// </summary>
        event Action<ICastModule> NewCastModule;

        /// <summary>
        /// This event is trigered when a WirelessSteelMODULE (wireless steel) module is found.
        /// </summary>
        event Action<IWirelessSteelModule> NewWirelessSteelModule;

        /// <summary>
        /// This event is trigered when a EnSonic (ensonic) module is found.
        /// </summary>
        event Action<IEnSonicModule> NewEnSonicModule;

        /// <summary>
        /// This event is trigered when a SuperheatLt module (cast) is found.
        /// </summary>
        event Action<ISuperheatLtModule> NewSuperheatLtModule;

        /// <summary>
        /// This event is trigered when a scoreboard module scoreidentifier is found.
        /// </summary>
        event Action<IScoreboardModule> NewScoreboardModule;

        /// <summary>
        /// This event is trigered when an exception is raised in the iO driver
        /// and forces shutdown of the driver
        /// </summary>
        event Action<Exception> FatalExceptionOccured;

        /// <summary>
        /// Changes the driver to client mode.
        /// The driver will then be able to locate a server and connect to it.
        /// </summary>
        void ChangeToClientMode();

        /// <summary>
        /// Changes the driver to server mode.
        /// The driver will then search for modules and bind to them.
        /// </summary>
        /// <param name="checkForOtherServers">Check for other server.</param>
        /// <returns><c>true</c> if successful or <c>false</c> if another server was found and <paramref name="checkForOtherServers"/> was true.</returns>
        bool ChangeToServerMode(bool checkForOtherServers);

        /// <summary>
        /// Recovers modules stuck in firmware update/broken mode.
        /// </summary>
        /// <param name="timeout">Timeout after which recovery attempts are aborted.</param>
        /// <param name="firmwareFiles">Firmware files for different product identifiers.</param>
        void RecoverBrokenModule(TimeSpan timeout, Dictionary<ProductIdentifier, string> firmwareFiles);

        /// <summary>
        /// Checks whether the driver is in the correct mode, running as specified.
        /// If not will change mode and wait for a while.
        /// </summary>
        /// <param name="expectedPanId">The expected pan id</param>
        /// <param name="isRunningAsServer">Is the requested mode server?</param>
        void CheckStatus(byte expectedPanId, bool isRunningAsServer);

        /// <summary>
        /// Gets the number of modules the driver currently counts as connected.
        /// </summary>
        int NumberOfConnectedModules { get; }
    }
}
