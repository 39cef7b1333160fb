using System;

namespace Cynerix.iM2.Wireless.Driver.Modules.State.DipModuleState
{
    // A rejected state means that the user must accept the module that is already
    // on RunMode accepted.
    // After a certain timeout it will return to the NewState.
    internal sealed class RejectedState
        : BaseRejectedState, IDipModuleState
    {

        public RejectedState(Module module)
            : base(module)
        {
        }

        public override long RejectTimeout
        {
            // Milliseconds, compared against the stopwatch in BaseRejectedState.
            get { return ((DipModule)_module).Parameters.RejectTimeout; }
        }

        public void Accept()
        {
            throw new InvalidOperationException(string.Format("It is not possible to accept a module when it is in a {0}.", _module.State.GetType().Name));
        }

        /// <summary>
        /// Rejecting again replaces the state with a fresh one, which restarts the reject timeout.
        /// </summary>
        public void Reject()
        {
            _module.State = _module.StateFactory.CreateRejectedState(_module);
        }

        public void SoftRestart()
        {
            throw new InvalidOperationException(string.Format("It is not possible to soft restart a module when it is in a {0}.", _module.State.GetType().Name));
        }
    }
}
