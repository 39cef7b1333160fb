using Cynerix.iM2.Level2.DataLayer;
using Cynerix.iM2.Level2.Entities;
using System.Collections.Generic;

namespace Cynerix.iM2.Level2.PhysicalLayer
{
    /// <summary>
    /// Represents a non-composite exchange protocol.
    /// </summary>
    public interface ITelegramPhysical : IPhysical
    {
        /// <summary>
        /// Gets/sets telegram format/parameters for this protocol.
        /// </summary>
        Telegram Telegram { get; set; }

        /// <summary>
        /// Data held for this protocol to send.
        /// </summary>
        List<Data> DataCache { get; set; }

        /// <summary>
        /// Starts sending/receiving with this protocol.
        /// </summary>
        void Start();
    }
}
