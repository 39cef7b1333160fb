/*
 * State for a cast module that has not been paired yet. Status commands, and responses from a lost
 * cast module, announce the module to the driver as new. Pairing, retrieval and parameter access
 * first install an accepted state through the module's state factory. Pairing and retrieval leave
 * the module accepted on success. Parameter access always ends in the deprecated state.
 */
using System;
using System.Threading;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Command;
using Cynerix.iM2.Wireless.CommandParser.Enum;

namespace Cynerix.iM2.Wireless.Driver.Modules.State.CastModuleState
{
    internal sealed class NewState : BaseNewState, ICastModuleState
    {
        public NewState(Module module)
            : base(module)
        {
        }

        public override void OnStatusCommand()
        {
            _module.Driver.OnNewModule(_module);
        }

        /// <summary>
        /// A lost cast module is announced to the driver again instead of having its response
        /// handled by the base state.
        /// </summary>
        public override void HandleResponse(Response response)
        {
            CastModule castModule = _module as CastModule;

            if (castModule != null && castModule.IsLost)
            {
                OnStatusCommand();
            }
            else
            {
                base.HandleResponse(response);
            }
        }

        #region ICastModuleState members

        public void Pair(byte panId, VolatileParameter vp)
        {
            try
            {
                // The state becomes accepted before any command is sent, and stays accepted if all
                // three steps succeed.
                _module.State = _module.StateFactory.CreateAcceptedState(_module);

                ExecuteCommand(delegate
                {
                    _module.HandleRequest(new SetPanIdCommand(PanCoordinator.NonVolatileMemory, panId));
                });

                // The driver records the PAN id only after the PAN id command has succeeded.
                _module.Driver.VolatilePanId = panId;

                Thread.Sleep(1000);

                ExecuteCommand(delegate
                {
                    _module.HandleRequest(new SetVolatileParameterCommand(vp));
                });

                ExecuteCommand(delegate
                {
                    _module.HandleRequest(new SetRunModeCommand(RunMode.Normal));
                });
            }
            catch
            {
                // Any failure, including a retry loop that has given up, moves the module to the
                // deprecated state before rethrow keeps the original stack trace.
                _module.State = _module.StateFactory.CreateDeprecatedState(_module);
                throw;
            }
        }

        public void Unpair()
        {
            throw new InvalidOperationException(string.Format("It is not possible to unpair a module when it is in {0}.", _module.State.GetType().Name));
        }

        public void Retrieve()
        {
            CastModule castModule = _module as CastModule;

            // Only a lost cast module can be retrieved: it becomes accepted and its lost flag is
            // cleared. Any other module makes the call throw.
            if (castModule != null && castModule.IsLost)
            {
                _module.State = _module.StateFactory.CreateAcceptedState(_module);
                castModule.IsLost = false;
            }
            else
            {
                throw new InvalidOperationException(string.Format("It is not possible to retrieve module {0}.", _module.MAC));
            }
        }

        public void SetModuleParameters(ushort userID, NonVolatileParameter nvp)
        {
            try
            {
                // Unlike Pair, these two requests are not retried. The finally block moves the
                // module to the deprecated state whether they succeed or throw.
                _module.State = _module.StateFactory.CreateAcceptedState(_module);

                _module.HandleRequest(new SetUserIdCommand(userID));
                Thread.Sleep(1000);
                _module.HandleRequest(new SetNonVolatileParameterCommand(nvp));
            }
            finally
            {
                _module.State = _module.StateFactory.CreateDeprecatedState(_module);
            }
        }

        public NonVolatileParameter GetModuleParameters()
        {
            NonVolatileParameter result = null;
            try
            {
                _module.State = _module.StateFactory.CreateAcceptedState(_module);

                GetNonVolatileParameterCommand getCommand = new GetNonVolatileParameterCommand();

                _module.HandleRequest(getCommand);

                // If HandleRequest or Parse throws, the state still becomes deprecated and the
                // exception propagates instead of a null result.
                result = getCommand.Parse();
            }
            finally
            {
                _module.State = _module.StateFactory.CreateDeprecatedState(_module);
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Runs the action up to three times with no delay between attempts, logging each failure.
        /// The first success ends the loop, and the exception from the third failed attempt is
        /// rethrown.
        /// </summary>
        private void ExecuteCommand(Action methodToExecute)
        {
            int MAX_ATTEMPTS = 3;

            for (int attempt = 1; attempt <= MAX_ATTEMPTS; attempt++)
            {
                try
                {
                    methodToExecute();
                    break;
                }
                catch (Exception ex)
                {
                    Common.WirelessLogger.LogException(ex);

                    if (attempt == MAX_ATTEMPTS)
                    {
                        throw ex;
                    }
                }
            }
        }
    }
}
