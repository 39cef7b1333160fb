/*
 * Medium-priority event that carries no data and signals that the physical connection has been
 * established.
 */
using Cynerix.Core.Workflow.Contracts;
using Cynerix.Core.Workflow.Core;

namespace Cynerix.Core.Protocols.Rvp.Generation.Common.Workflow.Events
{
    internal class PhysicalConnectionEstablishedEvent : IEvent
    {
        public EventPriority Priority => EventPriority.Medium;
    }
}
