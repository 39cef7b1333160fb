using System.Diagnostics;

namespace Cynerix.iM2.Wireless.Driver.Modules.State
{

    // A rejected state means that the user must accept the module that is already
    // on RunMode accepted.
    // After a certain timeout it will return to the NewState.
    internal abstract class BaseRejectedState
    : BaseState
    {
        private Stopwatch
            _stopWatch;

        public abstract long RejectTimeout { get; }

        public BaseRejectedState(Module module)
            : base(module, Common.ModuleState.Rejected)
        {
            _stopWatch = new Stopwatch();
            _stopWatch.Start();
        }

        /// <summary>
        /// Responses are dropped until RejectTimeout ms have passed since the state was made. The
        /// next response after that returns the module to the new state, which then handles it.
        /// </summary>
        public override void HandleResponse(Response response)
        {
            // if the timeout has expired
            if (_stopWatch.ElapsedMilliseconds >= RejectTimeout)
            {
                _stopWatch.Stop();

                _module.State = _module.StateFactory.CreateNewState(_module);

                _module.HandleResponse(response);
            }
        }
    }
}
