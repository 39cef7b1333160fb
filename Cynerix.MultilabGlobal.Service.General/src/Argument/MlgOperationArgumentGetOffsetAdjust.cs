using Cynerix.MultilabGlobal.Service.General.Place;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Argument is used by operation GetOffsetAdjust.
    ///
    /// <para>
    /// Input Parameter: Place and ClientRequester
    /// </para>
    ///
    /// <para>
    /// Output Degerliste: <see cref="MlgOperationArgumentOffsetAdjustReceived" />
    /// </para>
    ///
    ///   <example>
    ///     This sample shows how to call GetOffsetAdjust operation
    ///     <code>
    ///         MlgOperationArgumentGetOffsetAdjust argument = new MlgOperationArgumentGetOffsetAdjust();
    ///         argument.Place = place;
    ///         argument.ClientRequester = clientRequester;
    ///         MlgOperationEventOccurred operationEvent = new MlgOperationEventOccurred(null, CommandName.GetOffsetAdjust, argument);
    ///         StartProcessing startProcessing = new StartProcessing();
    ///         startProcessing.EventEnqueue(operationEvent);
    ///     </code>
    ///   </example>
    /// </summary>
    [KnownType(typeof(Places))]
    public class MlgOperationArgumentGetOffsetAdjust : MlgOperationArgumentPlaceBase
    {
        /// <summary>
        /// Identifies the requesting client so the reply can be matched to it.
        /// </summary>
        public Guid ClientRequester { get; set; }
        /// <summary>
        /// Channels whose offsets are asked for; null and empty lists are not told apart here.
        /// </summary>
        public List<Int32> RequestedChannels { get; set; }
    }
}
