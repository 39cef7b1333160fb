using Cynerix.iM2.Instrument.Common;

namespace Cynerix.MultilabGlobal.Clients.InternalClients.Framework
{
    public sealed class ResultStateTranslator
    {
        /// <summary>
        /// Depends on a conversion between the service ResultState and the instrument ResultState.
        /// </summary>
        public ResultState GetResultState(Service.General.State.ResultState resultState)
        {
            return resultState;
        }
    }
}
