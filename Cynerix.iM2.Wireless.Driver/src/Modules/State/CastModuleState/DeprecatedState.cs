/*
 * Cast module state in which every ICastModuleState operation is refused by throwing
 * InvalidOperationException. A module in this state can't be paired, unpaired or retrieved, and
 * its parameters can't be read or written. Any other behaviour comes from BaseDeprecatedState.
 */
using System;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Enum;

namespace Cynerix.iM2.Wireless.Driver.Modules.State.CastModuleState
{
    internal sealed class DeprecatedState : BaseDeprecatedState, ICastModuleState
    {
        public DeprecatedState(Module module)
            : base(module)
        {
        }

        #region ICastModuleState members

        public void Pair(byte panId, VolatileParameter vp)
        {
            // The message names the runtime type of the module's current State, read at the moment
            // of the call, not this class's name.
            throw new InvalidOperationException(string.Format("It is not possible to pair a module when it is in {0}.", _module.State.GetType().Name));
        }

        public void Unpair()
        {
            throw new InvalidOperationException(string.Format("It is not possible to unpair a module when it is in {0}.", _module.State.GetType().Name));
        }

        public void Retrieve()
        {
            throw new InvalidOperationException(string.Format("It is not possible to retrieve a module when it is in {0}.", _module.State.GetType().Name));
        }

        public void SetModuleParameters(ushort userID, NonVolatileParameter nvp)
        {
            // userID and nvp are ignored, and nothing is sent to the module.
            throw new InvalidOperationException(string.Format("It is not possible to set the module parameters when the module is in {0}.", _module.State.GetType().Name));
        }

        public NonVolatileParameter GetModuleParameters()
        {
            throw new InvalidOperationException(string.Format("It is not possible to get the module parameters when the module is in {0}.", _module.State.GetType().Name));
        }

        #endregion
    }
}
