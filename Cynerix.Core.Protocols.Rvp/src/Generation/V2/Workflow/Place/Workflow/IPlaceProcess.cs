using Cynerix.Core.Protocols.Rvp.Utilities;
using Cynerix.Core.Protocols.Rvp.Validation.V2;
using Cynerix.Core.Workflow.Contracts;

namespace Cynerix.Core.Protocols.Rvp.Generation.V2.Workflow.Place.Workflow
{
    internal interface IPlaceProcess : IStateMachine
    {
        /// <summary>
        /// Settable here, while IRvpPlaceDriver exposes the same flag read-only.
        /// </summary>
        bool PlaceConnectionActive { get; set; }
        RvpConfiguration.Place PlaceConfiguration { get; }
        IDataValidator Validator { get; }
        IRvpLogger RvpLogger { get; }
        ICommandExecutor CommandExecutor { get; }
        IComponent Pinger { get; }

        void Start();
        void Stop();
        /// <summary>
        /// Ping outcomes are reported in through these two calls rather than through events.
        /// </summary>
        void HandleInternalPingSuccess();
        void HandleInternalPingFailed();
    }
}
