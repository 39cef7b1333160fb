/*
 * Wraps a physical RVP link with its places and a unique Guid, then sends commands through an
 * RvpDriver. Connect has to run before Send, because Send uses the driver that Connect creates. A
 * loss reported by the physical link is passed on once, through ConnectionLost, with this
 * connection as the argument.
 */
using System;
using System.Diagnostics;
using Cynerix.Core.Protocols.Rvp;
using Cynerix.Core.Protocols.Rvp.Commands;
using Cynerix.Core.Protocols.Rvp.Generation.V2;
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Clients.InternalClients.Scoreboards
{
    public partial class RvpConnection<T> : IRvpConnection<T>, IDisposable where T : IPhysicalRvp
    {
        #region IRequestedConnection Implementation

        public event Action<object> ConnectionLost;

        public Guid UniqueIdentifier { get; }

        public T Physical { get; }

        public Places[] Places { get; }

        #endregion

        public RvpConnection(T physical, Places[] places)
        {
            UniqueIdentifier = Guid.NewGuid();
            Physical = physical;
            Places = places;

            Physical.ConnectionLost += Physical_ConnectionLost;
        }

        void Physical_ConnectionLost()
        {
            // The handler unsubscribes before raising, so a second loss report from the same
            // physical link is not forwarded again.
            Physical.ConnectionLost -= Physical_ConnectionLost;
            ConnectionLost?.Invoke(this);
        }

        internal RvpConfiguration Configuration { get; private set; }

        public void Connect(RvpConfiguration configuration)
        {
            Configuration = configuration;
            // The driver is created before the physical link starts, and Initialize runs only
            // after Start.
            _rvpDriver = new RvpDriver(Physical, configuration);
            Physical.Start();
            _rvpDriver.Initialize();
        }

        private RvpDriver _rvpDriver;

        /// <summary>
        /// If Connect has not run, _rvpDriver is null and the call throws. Like any send failure,
        /// it is logged as a warning with the command type and then rethrown unchanged.
        /// </summary>
        public void Send(IRvpSerializableCommand command)
        {
            try
            {
                _rvpDriver.Output.Send(command);
            }
            catch
            {
                WirelessConnectionLogger.LogMessage("WirelessScoreboard '" + Physical?.Identifier + "' " + command.GetType().Name + " FAILED", TraceEventType.Warning);
                throw;
            }
        }
    }
}
