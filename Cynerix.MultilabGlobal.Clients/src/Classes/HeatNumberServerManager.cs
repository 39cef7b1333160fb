/*
 * Forwards heat number updates to the server: after the base class handles an update, a thread
 * pool work item wraps it in an operation argument and executes it through the shared client
 * manager.
 */
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.HeatNumber;
using Cynerix.MultilabGlobal.Service.General.Utils;
using System.Threading;

namespace Cynerix.MultilabGlobal.Clients.Classes
{
    public sealed class HeatNumberServerManager : HeatNumberManagerBase
    {
        private static HeatNumberServerManager _instance;
        public static HeatNumberServerManager Instance
        {
            get
            {
                // The instance is created on first access and reused afterwards.
                if (_instance == null)
                {
                    _instance = new HeatNumberServerManager();
                }

                return _instance;
            }
        }

        internal HeatNumberServerManager()
        {
        }


        #region Overrides

        protected override void OnHeatNumberUpdated(HeatNumberInfo value)
        {
            base.OnHeatNumberUpdated(value);

            // Queuing keeps the caller from waiting on the dispatch; the value travels as the work
            // item state and is cast back.
            ThreadPool.QueueUserWorkItem((item) => TryDispatchHeatNumberUpdate((HeatNumberInfo)item), value);
        }

        #endregion


        #region HeatNumber

        private bool TryDispatchHeatNumberUpdate(HeatNumberInfo value)
        {
            // Returns the result of Utils.TryAction, which runs the execute call.
            return Utils.TryAction(() => MlgClientManager.Instance.Execute(new MlgOperationArgumentHeatNumber() { HeatNumberInfo = value }));
        }

        #endregion
    }
}
