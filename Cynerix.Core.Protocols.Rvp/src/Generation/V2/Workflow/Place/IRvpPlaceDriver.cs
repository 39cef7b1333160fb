using System;
using Cynerix.Core.Workflow.Contracts;

namespace Cynerix.Core.Protocols.Rvp.Generation.V2.Workflow.Place
{
    /// <summary>
    /// Stop is a separate step from Dispose in this contract.
    /// </summary>
    internal interface IRvpPlaceDriver : IDisposable
    {
        IRvpLogger RvpLogger { get; }
        RvpConfiguration.Place PlaceConfiguration { get; }
        bool PlaceConnectionActive { get; }

        void Initialize();
        void HandleInputEvent(IEvent data);
        void Start();
        void Stop();
    }
}
