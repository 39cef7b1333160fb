using Cynerix.MultilabGlobal.Service.General.Place;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Argument is used by operation SetOffsetAdjust.
    /// </summary>
    [KnownType(typeof(Places))]
    public class MlgOperationArgumentSetOffsetAdjust : MlgOperationArgumentPlaceBase
    {
        /// <summary>
        /// Contains the offsets as list to be written on the specified probe memory
        /// </summary>
        public List<Offset> OffsetsToWrite { get; set; }

        /// <summary>
        /// This Offset is not the same type as the received one in OffsetAdjustReceived, despite
        /// identical fields, so the two cannot be assigned to each other.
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
