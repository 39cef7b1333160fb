/*
 * High-priority event that carries no data and signals that the physical connection has been lost.
 */
using Cynerix.Core.Workflow.Contracts;
using Cynerix.Core.Workflow.Core;

namespace Cynerix.Core.Protocols.Rvp.Generation.Common.Workflow.Events
{
    internal class PhysicalConnectionLostEvent : IEvent
    {
        public EventPriority Priority => EventPriority.High;
    }
}
