/*
 * Wraps the three TcSysManager steps that Program uses and turns their exceptions into return
 * values. Opening returns null on failure, while activation and start return an ActivationState.
 * Each later step expects the manager returned by OpenTSMConfiguration.
 */
using System;
using TwinCATActivation.Enums;

namespace TwinCATHandler
{
    class TwinCATTask
    {  
        /// <summary>
        /// Returns the manager only after OpenConfiguration succeeds; a null or empty path, or any
        /// exception, gives null.
        /// </summary>
        public TCatSysManagerLib.TcSysManager OpenTSMConfiguration(String tsm)
        {
            TCatSysManagerLib.TcSysManager config = null;

            if (String.IsNullOrEmpty(tsm))
            {
                return config;
            }
            try
            {
                TCatSysManagerLib.TcSysManager tsmManager = new TCatSysManagerLib.TcSysManager();
                tsmManager.OpenConfiguration(tsm);
                config = tsmManager;
            }
            catch (Exception e)
            {
                config = null;
            }
            return config;
        }

        public ActivationState ActivateTSMConfiguration(TCatSysManagerLib.TcSysManager config)
        {
            ActivationState result = ActivationState.INIT;
            // A null manager is reported as INVALIDARGUMENT without any COM call; a thrown
            // exception becomes ERROROCCURRED.
            if (config == null)
            {
                result = ActivationState.INVALIDARGUMENT;
                return result;
            }
            try
            {
                config.ActivateConfiguration();
                result = ActivationState.SUCCESS;
            }
            catch (Exception e)
            {
                result = ActivationState.ERROROCCURRED;
            }
            return result;
        }

        /// <summary>
        /// Same result rules as ActivateTSMConfiguration, but it calls StartRestartTwinCAT; Program
        /// calls it only after a successful activation.
        /// </summary>
        public ActivationState StartTwinCAT(TCatSysManagerLib.TcSysManager config)
        {
            ActivationState result = ActivationState.INIT;
            if (config == null)
            {
                result = ActivationState.INVALIDARGUMENT;
                return result;
            }
            try
            {
                config.StartRestartTwinCAT();
                result = ActivationState.SUCCESS;
            }
            catch (Exception e)
            {
                result = ActivationState.ERROROCCURRED;
            }
            return result;
        }
    }
}
