using Cynerix.MultilabGlobal.Service.General.Place;
using System;
using System.Collections.Generic;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Argument is used by ReceivedEvent OffsetAdjustReceived.
    /// </summary>
    public class MlgOperationArgumentOffsetAdjustReceived : MlgOperationArgumentBase
    {
        /// <summary>
        /// Echoes the requester id from the GetOffsetAdjust request, so the reply can be routed to
        /// the client that asked.
        /// </summary>
        public Guid ClientRequestor { get; set; }
        public Places Place { get; set; }
        public List<Offset> ReturnedOffsets { get; set; }

        /// <summary>
        /// A nested type separate from the Offset in SetOffsetAdjust, even though the two hold the
        /// same fields; values must be copied across.
        /// </summary>
        public class Offset
        {
            /// <summary>
            /// The Channel to which the offset is applied
            /// </summary>
            public Int32 ChannelNumber { get; set; }

            /// <summary>
            /// The Channesl voltage offset, which should be applied to the thermocouple channel to
            /// get a proper voltage on the  channel.
            /// </summary>
            public Int32 VoltageOffset { get; set; }

            /// <summary>
            /// The Channesl temperatur offset, which should be applied to the evaulated temperature
            /// </summary>
            public double TempOffset { get; set; }
        }
    }
}
