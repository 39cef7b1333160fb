using Cynerix.iM2.Wireless.CommandParser.Argument;
using System;

namespace Cynerix.iM2.Wireless.Driver.Modules.State.CastModuleState
{
    // This state is done when the user has accepted the module.
    // Accepted means that the RunMode sent by the module is Run/Standby and
    // the user has decided accept the module.
    // On this state the module should send process spontaneous commands informing
    // that the device is connect, placed or removed.
    internal sealed class AcceptedState
        : BaseAcceptedState, ICastModuleState
    {
        /// <summary>
        /// Every operation except Unpair throws in this state.
        /// </summary>
        public AcceptedState(Module module) : base(module)
        {
        }


        public void Pair(byte panId, VolatileParameter vp)
        {
            throw new InvalidOperationException(string.Format("It is not possible to pair a module when it is in {0}.", _module.State.GetType().Name));
        }

        /// <summary>
        /// This state is disposed first, and then the module moves to the deprecated state.
        /// </summary>
        public void Unpair()
        {
            Dispose();
            _module.State = _module.StateFactory.CreateDeprecatedState(_module);
        }
        public void Retrieve()
        {
            throw new InvalidOperationException(string.Format("It is not possible to retrieve a module when it is in {0}.", _module.State.GetType().Name));
        }


        public void SetModuleParameters(ushort userID, NonVolatileParameter nvp)
        {
            throw new InvalidOperationException(string.Format("It is not possible to set the module parameters when the module is in {0}.", _module.State.GetType().Name));
        }

        public NonVolatileParameter GetModuleParameters()
        {
            throw new InvalidOperationException(string.Format("It is not possible to get the module parameters when the module is in {0}.", _module.State.GetType().Name));
        }

        /// <summary>
        /// Both timeouts come from the Cast module's parameters, so _module must be a CastModule or
        /// the cast throws.
        /// </summary>
        public override double TimeConnectionLost
        {
            get { return ((CastModule)_module).Parameters.TimeConnectionLost; }
        }
        public override int RequestTimeout
        {
            get { return ((CastModule)_module).Parameters.RequestTimeout; }
        }
    }
}
