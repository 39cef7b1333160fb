using Cynerix.iM2.Wireless.Common;
using System;

namespace Cynerix.iM2.Wireless.Driver.Modules.State.DipModuleState
{
    // This state is done when the user has accepted the module.
    // Accepted means that the RunMode sent by the module is Run and
    // the user has decided accept the module.
    // On this state the module should send process spontaneous commands informing
    // that the device is idle, atipic of process.
    internal sealed class AcceptedState
        : BaseAcceptedState, IDipModuleState
    {
        /// <summary>
        /// Assumes 10 samples per second, so one sample lasts 100 ms.
        /// </summary>
        private const int Hz = 10;

        public AcceptedState(Module module) : base(module)
        {
        }

        public void Accept()
        {
            throw new InvalidOperationException(string.Format("It is not possible to accept a module when it is in a {0}.", _module.State.GetType().Name));
        }

        public void Reject()
        {
            throw new InvalidOperationException(string.Format("It is not possible to reject a module when it is in a {0}.", _module.State.GetType().Name));
        }

        /// <summary>
        /// The current state is disposed first, then the deprecated state waits for the module's
        /// next spontaneous command.
        /// </summary>
        public void SoftRestart()
        {
            // no way to know if the module will restart
            _module.State.Dispose();
            _module.State = _module.StateFactory.CreateDeprecatedState(_module);
            WirelessLogger.LogMessage(string.Format("{0}({1:X}) -> State changed to {2} (Soft restart requested in AcceptedState).", GetType().Name, _module.MAC, _module.State.GetType().Name));
        }

        public override double TimeConnectionLost
        {
            // The connection counts as lost after MaxMissingSamples sample periods. For example,
            // 20 missing samples × 100 ms gives 2000 ms.
            get { return (1000 / Hz) * ((DipModule)_module).Parameters.MaxMissingSamples; }
        }

        public override int RequestTimeout
        {
            get { return ((DipModule)_module).Parameters.RequestTimeout; }
        }
    }
}
