/*
 * High-priority event that reports a failed ping for one place. It carries that place's byte
 * identifier, which is fixed at construction.
 */
using Cynerix.Core.Workflow.Contracts;
using Cynerix.Core.Workflow.Core;

namespace Cynerix.Core.Protocols.Rvp.Generation.Common.Workflow.Events
{
    internal class PingFailedEvent : IEvent
    {
        public PingFailedEvent(byte placeId)
        {
            PlaceId = placeId;
        }

        public byte PlaceId { get; }

        public EventPriority Priority => EventPriority.High;
    }
}
