using Cynerix.MultilabGlobal.Service.General.Instrument.State;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Carries the current instrument state; ActionKey is only set for key notifications.
    /// </summary>
    public class MlgOperationArgumentSystemState : MlgOperationArgumentBase
    {
        public InstrumentState CurrentState { get; set; }

        /// <summary>
        /// Key is set for ActionKeyNotification events to identify the requestor
        /// e.g.should be used when sending DisplaySorry message
        /// </summary>
        public string ActionKey { get; set; }
    }
}
