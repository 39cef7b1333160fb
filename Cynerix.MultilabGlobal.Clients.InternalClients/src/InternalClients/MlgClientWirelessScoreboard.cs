/*
 * Accepts wireless scoreboard modules announced by the wireless driver. Each one becomes a
 * remote-viewer connection bound to the output-station place configured for its requested
 * sub-identifier, and that connection is handed to the remote viewer sender. Each new-module event
 * is handled inside a callback passed to the consumer's ExecuteAsync. Connections stay in a list
 * until they report ConnectionLost or the client is disposed. A list of MACs already seen decides
 * whether the sender writes a full or a short programmator answer.
 */
namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;

    using Cynerix.Core.Threading;
    using Cynerix.iM2.Logging;
    using Cynerix.iM2.Wireless.Common;
    using Cynerix.iM2.Wireless.Common.Modules;

    using Cynerix.MultilabGlobal.Clients.Classes;
    using Cynerix.MultilabGlobal.Service.General.Place;

    /// <summary>
    /// An MLG client for listening on wireless scoreboard connections.
    /// This client provides functionality to connect to an iM2 scoreboards with DIP switch
    /// allowing the user to communicate scoreboard programs through the MLG GUI.
    /// </summary>
    public class MlgClientWirelessScoreboard : MlgClientInternal
    {
        private readonly IWirelessDriver _wirelessDriver;
        private readonly MlgClientRemoteViewerSender _mlgClientRemoteViewerSender;
        /// <summary>
        /// Accepted connections. New modules are refused once this holds two, and
        /// Scoreboard_ConnectionLost removes entries so that space frees up again.
        /// </summary>
        private readonly System.Collections.Generic.List<Scoreboards.IRvpConnection<Scoreboards.WirelessScoreboardPhysical>> _connections;
        /// <summary>
        /// PAN id used as the prefix in every log message and passed to each
        /// WirelessScoreboardPhysical.
        /// </summary>
        private readonly byte _dataSourcePanId;
        /// <summary>
        /// Place served for modules whose requested place maps to 'C'. UnknownCommunicationPlace
        /// means requests for this sub-identifier are refused with a warning.
        /// </summary>
        private readonly CommunicationPlace _outputStationPlaceCharC;
        private readonly CommunicationPlace _outputStationPlaceCharD;
        /// <summary>
        /// Runs the body of NewModuleConnected. It is cleared and then disposed in Dispose.
        /// </summary>
        private readonly IConsumer _consumer = new Consumer("MlgClientWirelessScoreboard consumer");

        /// <summary>
        /// Together with _disposing, this makes Dispose return at once on any later or reentrant
        /// call.
        /// </summary>
        private bool _disposed;
        private bool _disposing;


        public Guid Id { get; } = Guid.NewGuid();


        public MlgClientWirelessScoreboard(
            IWirelessDriver wirelessDriver, 
            MlgClientRemoteViewerSender mlgClientRemoteViewerSender, 
            byte dataSourcePanId,
            CommunicationPlace outputStationPlaceCharC,
            CommunicationPlace outputStationPlaceCharD)
        {
            _connections = new System.Collections.Generic.List<Scoreboards.IRvpConnection<Scoreboards.WirelessScoreboardPhysical>>();

            _wirelessDriver = wirelessDriver;
            _mlgClientRemoteViewerSender = mlgClientRemoteViewerSender;
            _dataSourcePanId = dataSourcePanId;
            _outputStationPlaceCharC = outputStationPlaceCharC;
            _outputStationPlaceCharD = outputStationPlaceCharD;
            // Modules are only handled from here on. Dispose removes this subscription.
            _wirelessDriver.NewScoreboardModule += NewModuleConnected;
        }

        /// <summary>
        /// MACs of modules that connected successfully at least once. The shown code never clears
        /// it, so a module that reconnects gets the shorter programmator answer.
        /// </summary>
        private System.Collections.Generic.List<string> _knownModulesDuringActiveSet = new System.Collections.Generic.List<string>();
        
        #region Callbacks / EventHanding


        private void NewModuleConnected(IScoreboardModule module)
        {
            this._consumer.ExecuteAsync(
                (_) =>
                {
                    // Hex text of the MAC, at least two digits. It is the key in
                    // _knownModulesDuringActiveSet and appears in the logs.
                    var moduleMac = $"{module.MAC:X2}";
                    // A third module is rejected outright while two connections are live, before
                    // anything is logged.
                    if (this._connections.Count >= 2)
                    {
                        module.Reject();
                        return;
                    }
                    // A module connecting for the first time gets a full programmator answer from the
                    // remote viewer; a reconnecting module gets only the shorter one.
                    var isNew = _knownModulesDuringActiveSet.All(m => m != moduleMac);

                    var panIdSubIdentifierFromRequested = module.RequestedPlace;
                    char panIdSubIdentifier = Scoreboards.PanIdSubIdentifierHelper.ToCharacter(module.RequestedPlace);
                    WirelessConnectionLogger.LogMessage($"{_dataSourcePanId}{panIdSubIdentifier} WirelessScoreboard '{moduleMac}' tries to connect", TraceEventType.Verbose);

                    // In external control the request is dropped after logging, without Reject and
                    // without remembering the MAC.
                    if (AdsCommandWriter.HardwareInExternalControl)
                    {
                        return;
                    }

                    CommunicationPlace communicationPlace;
                    // For example, a requested place that maps to 'D' uses
                    // _outputStationPlaceCharD. Any character other than 'C' or 'D' is logged as a
                    // warning and ignored.
                    if (panIdSubIdentifier == 'C')
                    {
                        communicationPlace = this._outputStationPlaceCharC;
                    }
                    else if (panIdSubIdentifier == 'D')
                    {
                        communicationPlace = this._outputStationPlaceCharD;
                    }
                    else
                    {
                        WirelessConnectionLogger.LogMessage($"{_dataSourcePanId}{panIdSubIdentifier} WirelessScoreboard '{moduleMac}' tries to connect. Unknown PanSubIdentifier", TraceEventType.Warning);
                        return;
                    }

                    if (communicationPlace == CommunicationPlace.UnknownCommunicationPlace)
                    {
                        WirelessConnectionLogger.LogMessage($"{_dataSourcePanId}{panIdSubIdentifier} WirelessScoreboard '{moduleMac}' tries to connect. System not configured to allow connections for {_dataSourcePanId}{panIdSubIdentifier}", TraceEventType.Warning);
                        return;
                    }

                    Scoreboards.RvpConnection<Scoreboards.WirelessScoreboardPhysical> connection = null;
                    try
                    {
                        // ToPlaces expands the place. For example, CommunicationPlaceAB yields
                        // Place1 and Place2.
                        connection = new Scoreboards.RvpConnection<Scoreboards.WirelessScoreboardPhysical>(new Scoreboards.WirelessScoreboardPhysical(module, _dataSourcePanId, panIdSubIdentifierFromRequested), ToPlaces(communicationPlace));
                        // Subscribed before the connection is stored, so a lost connection always
                        // leaves both the list and the sender.
                        connection.ConnectionLost += Scoreboard_ConnectionLost;
                        this._connections.Add(connection);

                        var writeFullProgrammatorAnswer = isNew;
                        _mlgClientRemoteViewerSender.Add(connection, writeFullProgrammatorAnswer);

                        // Recorded once it is connected, not when a request is left unanswered above.
                        if (isNew)
                        {
                            this._knownModulesDuringActiveSet.Add(moduleMac);
                        }
                    }
                    catch
                    {
                        // If the constructor throws, connection is still null and nothing needs
                        // undoing. If a later step throws, the connection is unsubscribed, removed
                        // and disposed. The exception itself is swallowed either way.
                        if (connection != null)
                        {
                            // Clean up in order to prevent leakages
                            this.Scoreboard_ConnectionLost(connection);
                        }
                    }
                },
                CancellationToken.None);
        }

        /// <summary>
        /// UnknownCommunicationPlace gives an empty array, and any value outside the four cases
        /// throws. NewModuleConnected returns before calling this with UnknownCommunicationPlace.
        /// </summary>
        private Places[] ToPlaces(CommunicationPlace communicationPlace)
        {
            switch (communicationPlace)
            {
                case CommunicationPlace.UnknownCommunicationPlace:
                    return new Places[0];
                case CommunicationPlace.CommunicationPlaceA:
                    return new[] { Places.Place1 };
                case CommunicationPlace.CommunicationPlaceB:
                    return new[] { Places.Place2 };
                case CommunicationPlace.CommunicationPlaceAB:
                    return new[] { Places.Place1, Places.Place2 };
                default:
                    throw new ArgumentOutOfRangeException(nameof(communicationPlace), communicationPlace, null);
            }
        }

        private void Scoreboard_ConnectionLost(object sender)
        {
            // Throws InvalidCastException if the sender is not this connection type.
            var connection = (Scoreboards.RvpConnection<Scoreboards.WirelessScoreboardPhysical>) sender;
            // The handler is detached first, then the connection is dropped from the sender and
            // the list, and only then disposed.
            connection.ConnectionLost -= this.Scoreboard_ConnectionLost;
            _mlgClientRemoteViewerSender.Remove(connection.UniqueIdentifier);
            this._connections.Remove(connection);
            connection.Dispose();
        }
        #endregion

        public override void Dispose()
        {
            if (this._disposed || this._disposing)
            {
                return;
            }

            this._disposing = true;

            try
            {
                if (this._wirelessDriver != null)
                {
                    this._wirelessDriver.NewScoreboardModule -= NewModuleConnected;
                }

                // Cleared before the connections are torn down and disposed only after them.
                this._consumer?.Clear();

                foreach (var connection in this._connections)
                {
                    _mlgClientRemoteViewerSender.Remove(connection.UniqueIdentifier);
                    // The handler is detached before Dispose. If disposal raised ConnectionLost,
                    // it could not then remove from _connections while this loop enumerates it.
                    connection.ConnectionLost -= this.Scoreboard_ConnectionLost;
                    connection.Dispose();
                }

                this._consumer?.Dispose();
            }
            catch (Exception e)
            {
                // An exception skips the remaining teardown steps but is only logged. _disposed is
                // still set below, so Dispose will not be retried.
                SyncLogger.LogException(e, "Error while disposing MlgClientWirelessScoreboard", true);
            }

            this._disposed = true;
        }
    }
}
