/*
 * Deprecated state for dip modules. It keeps the one-second idle window and the hand-off to a new
 * state from BaseDeprecatedState, and answers accept, reject and soft restart each with
 * InvalidOperationException.
 */
using System;

namespace Cynerix.iM2.Wireless.Driver.Modules.State.DipModuleState
{

    /// <summary>
    /// The message in each refusal names the type of the module's current state, not necessarily
    /// this instance.
    /// </summary>
    internal sealed class DeprecatedState
        : BaseDeprecatedState, IDipModuleState
    {
        public DeprecatedState(Module module)
            : base(module)
        { }

        public void Accept()
        {
            throw new InvalidOperationException(string.Format("It is not possible to accept a module when it is in a {0}.", _module.State.GetType().Name));
        }

        public void Reject()
        {
            throw new InvalidOperationException(string.Format("It is not possible to reject a module when it is in a {0}.", _module.State.GetType().Name));
        }

        public void SoftRestart()
        {
            throw new InvalidOperationException(string.Format("It is not possible to soft restart a module when it is in a {0}.", _module.State.GetType().Name));
        }
    }
}
