/*
 * Wraps incoming RVP data as workflow events of medium priority. Create builds an RvpEvent<T> for
 * the payload's runtime type rather than for the compile-time TPayload. The generic Payload
 * property casts the value stored in the base class back to T.
 */
using Cynerix.Core.Protocols.Rvp.Commands;
using Cynerix.Core.Workflow.Core;

namespace Cynerix.Core.Protocols.Rvp.WorkflowBuildingBlocks.Events
{
    [System.Diagnostics.DebuggerStepThrough]
    internal class RvpEvent : IRvpEvent
    {
        protected RvpEvent()
        {
        }

        internal static IRvpEvent Create<TPayload>(TPayload payload) where TPayload : IRvpInputData
        {
            // Activator passes the payload to the RvpEvent<T>(T) constructor. A null payload
            // throws at GetType.
            return (IRvpEvent) System.Activator.CreateInstance(typeof(RvpEvent<>).MakeGenericType(payload.GetType()), payload);
        }

        public EventPriority Priority
        {
            get { return EventPriority.Medium; }
        }

        public IRvpInputData Payload { get; protected set; }
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal class RvpEvent<TPayload> : RvpEvent where TPayload : IRvpInputData
    {
        public RvpEvent(TPayload payload)
        {
            base.Payload = payload;
        }

        /// <summary>
        /// This hides the base Payload property, and both read the same stored value.
        /// </summary>
        public new TPayload Payload
        {
            get { return (TPayload) base.Payload; }
        }
    }
}
