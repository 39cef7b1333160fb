/*
 * Common base of every module state. Its constructor stores the module and records the state's
 * kind on it, HandleRequest refuses by default, and Dispose does nothing unless a derived state
 * overrides it.
 */
using Cynerix.iM2.Wireless.Common;
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using System;


namespace Cynerix.iM2.Wireless.Driver.Modules.State
{


    // BaseState
    // HandleRequest() and HandleResponse() iterface
    internal abstract class BaseState
        : IDisposable
    {
        protected readonly Module
            _module;

        public abstract void HandleResponse(Response response);


        public BaseState(Module module, ModuleState moduleState)
        {
            _module = module;
            // Constructing a state updates the module's ModuleState even before the new state is
            // assigned to _module.State.
            _module.ModuleState = moduleState;
        }

        public virtual bool HandleRequest(WirelessCommand command)
        {
            // States that accept requests override this method; all others throw
            // InvalidOperationException.
            throw new InvalidOperationException(string.Format("It is not possible to execute a command when the module is in a {0}.", _module.State.GetType().Name));
        }

        public virtual void Dispose()
        {
        }
    }
}
