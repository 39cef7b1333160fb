/*
 * Acts on Level 2 activate-set requests. FillDelegate subscribes a dispatcher to every client
 * operation and registers interest in the request type. The dispatcher then sends each argument to
 * the handler that matches its runtime type, and that handler starts activation of the named
 * preset.
 */
using System;
using System.Diagnostics;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Clients.Classes.Base;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.Instrument.Component;

namespace Cynerix.MultilabGlobal.Service.Instrument.Instrument
{
    public class MlgClientLevel2SetActivator : MlgClientInternal
    {
        protected override void FillDelegate()
        {
            base.FillDelegate();

            this.MlgClientOperationsAll += new Operation(HandleArgumentDynamically);
            this.RegisterInterest(typeof(MlgOperationArgumentLevel2ActivateSetRequest));
        }

        private void HandleArgumentDynamically(MlgOperationArgumentBase arg)
        {
            try
            {
                // Casting to dynamic moves overload resolution to run time. An activate-set
                // request reaches its specific handler, and any other argument falls to the empty
                // base overload.
                dynamic dynamicArg = arg;
                HandleArgument(dynamicArg);
            }
            catch (Exception)
            {
                SyncLogger.LogError("MlgClientLevel2SetActivator' handling argument " + arg.GetType().Name + " FAILED", TraceEventType.Warning);
            }
        }

        private void HandleArgument(MlgOperationArgumentBase arg)
        {
        }

        #region Argument Handler
        private void HandleArgument(MlgOperationArgumentLevel2ActivateSetRequest argument)
        {
          VersionSetActivator.ActivateAndUpdatePresetsAsync(argument.PresetName);
        }
        #endregion

    }
}
