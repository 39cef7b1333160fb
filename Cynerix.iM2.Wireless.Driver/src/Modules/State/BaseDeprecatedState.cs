using Cynerix.iM2.Wireless.Common;
using System.Timers;

namespace Cynerix.iM2.Wireless.Driver.Modules.State
{
    // A deprecated state is a state that the module goes to when a spontaneous command
    // is received (Actually only the status command is sent asynchrously).
    // This state starts a timer which waits for a 1 second to handle the idle state.
    // The response that triggered this new state should not be processed but the next
    // spontaneous command received.
    // Differences in the derived states should be handled with composition.
    internal abstract class BaseDeprecatedState : BaseState
    {
        /// <summary>
        /// Single-shot 1000 ms guard. Until it fires, every response is dropped, including the one
        /// that caused this state.
        /// </summary>
        private Timer
            _idleTimer;

        protected volatile bool
            _isIdle = true;

        public BaseDeprecatedState(Module module)
            : base(module, ModuleState.Deprecated)
        {
            _idleTimer = new Timer(1000)
            {
                AutoReset = false
            };
            _idleTimer.Elapsed += delegate (object o, ElapsedEventArgs e) {
                _idleTimer.Dispose();
                _isIdle = false;
            };
            _idleTimer.Start();
        }

        /// <summary>
        /// After the idle second, the first response creates the next state and is passed on to it,
        /// so nothing after that point is lost.
        /// </summary>
        public override void HandleResponse(Response response)
        {
            if (_isIdle == false)
            {
                _module.State = CreateNextState();
                _module.HandleResponse(response);
            }
        }

        /// <summary>
        /// By default the next state is the new state. Derived factories can override this to
        /// choose another.
        /// </summary>
        protected virtual BaseState CreateNextState()
        {
            return _module.StateFactory.CreateNewState(_module);
        }
    }
}
