using Cynerix.iM2.Instrument.Common;

namespace Cynerix.MultilabGlobal.Clients.InternalClients.Framework
{
    public sealed class ResultStateTranslator
    {
        /// <summary>
        /// The service ResultState and the instrument ResultState share their numbers, so the value is cast.
        /// </summary>
        public ResultState GetResultState(Service.General.State.ResultState resultState)
        {
            return (ResultState)resultState;
        }
    }
}
