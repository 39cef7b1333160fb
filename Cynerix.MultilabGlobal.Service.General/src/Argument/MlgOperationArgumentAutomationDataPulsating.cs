using System;
using Cynerix.MultilabGlobal.Service.General.State;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Lets lamps or the horn pulse PulseCount times every Interval and then stay in EndState. A
    /// lamp left null is not touched.
    /// </summary>
    public class MlgOperationArgumentAutomationDataPulsating : MlgOperationArgumentPlaceBase
    {
        public class PulsatingInfo
        {
            public PulsatingInfo(OnOffState endState, byte pulseCount)
            {
                EndState = endState;
                PulseCount = pulseCount;
            }

            public OnOffState EndState { get; set; }

            public byte PulseCount { get; set; }
        }

        public PulsatingInfo Green { get; set; }

        public PulsatingInfo Yellow { get; set; }

        public PulsatingInfo Red { get; set; }

        public PulsatingInfo Horn { get; set; }

        public TimeSpan Interval { get; set; }
    }
}
