/*
 * Declares three instrument states with no members of their own. Each calls only the base
 * constructor, so any behaviour comes from InstrumentStateBase.
 */
using Cynerix.MultilabGlobal.Service.General.State;

namespace Cynerix.MultilabGlobal.Service.Instrument.State
{
    public class IdleState : InstrumentStateBase
    {
        public IdleState() : base()
        {
        }
    }

    public class RunningApplicationState : InstrumentStateBase
    {
        public RunningApplicationState() : base()
        {
        }
    }

    public class SamplingState : InstrumentStateBase
    {
        public SamplingState() : base()
        {
        }
    }
}
