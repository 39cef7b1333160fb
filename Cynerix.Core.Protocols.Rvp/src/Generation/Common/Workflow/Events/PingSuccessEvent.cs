/*
 * Medium-priority event that reports a successful ping for one place. It carries that place's byte
 * identifier, which is fixed at construction.
 */
using Cynerix.Core.Workflow.Contracts;
using Cynerix.Core.Workflow.Core;

namespace Cynerix.Core.Protocols.Rvp.Generation.Common.Workflow.Events
{
    internal class PingSuccessEvent : IEvent
    {
        public PingSuccessEvent(byte placeId)
        {
            PlaceId = placeId;
        }

        public byte PlaceId { get; }

        public EventPriority Priority => EventPriority.Medium;
    }
}
