/*
 * Parses the arguments, then either prints help or registers the COM message filter and opens,
 * activates and starts the given TwinCAT configuration, in that order. Every exit goes through
 * Environment.Exit, so the first failing step ends the process with its own ExitCodes value and no
 * later step runs.
 */
using System;
using TCatSysManagerLib;
using TwinCATActivation.Enums;
using TwinCATHandler;

namespace TwinCATActivation
{
    class Program
    {
        /// <summary>
        /// COM message filters only take effect on a single-threaded apartment thread, so Main must
        /// stay STA.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // parse arguments
            Commandline.Parse(args);

            if (Commandline.DisplayHelpText)
            {
                Console.Write(Commandline.HelpText);
                Environment.Exit((int)ExitCodes.HELP);
            }
            else if (Commandline.ConfigTwincat)
            {
                ConfigTwincat();
                OnExit(ExitCodes.SUCCESS);
            }
            
            // Reached only when neither -h/-help/-? nor -c was given, because both branches above
            // end the process.
            Environment.Exit((int)ExitCodes.ERROR_FAILED_PARSE);
        }

        #region Functions

        private static void ConfigTwincat()
        {
            //add message filter
            try
            {
                MessageFilterHandler.MessageFilter.Register();
            }
            catch (Exception e)
            {
                OnExit(ExitCodes.ERROR_FAILED_MSG_FLT);
            }

            //get TSM Configuration Path
            String tsmFile = Commandline.FullPathToTSM;
            // A missing path is caught here, before TcSysManager is created.
            if (String.IsNullOrEmpty(tsmFile))
            {
                OnExit(ExitCodes.ERROR_FAILED_READ);
            }

            TwinCATTask twincat = new TwinCATTask();

            ActivationState result = ActivationState.INIT;

            // open Twincat Configuration 
            TCatSysManagerLib.TcSysManager config = null;

            try
            {
                config = new TCatSysManagerLib.TcSysManager();
            }
            catch (Exception e)
            {
                OnExit(ExitCodes.ERROR_FAILED_CREATE);
            }

            config = twincat.OpenTSMConfiguration(tsmFile);
            if (config == null)
            {
                OnExit(ExitCodes.ERROR_FAILED_OPEN);
            }

            result = twincat.ActivateTSMConfiguration(config);
            if (result != ActivationState.SUCCESS)
            {
                OnExit(ExitCodes.ERROR_FAILED_ACTIVATE);
            }

            result = twincat.StartTwinCAT(config);
            if (result != ActivationState.SUCCESS)
            {
                OnExit(ExitCodes.ERROR_FAILED_START);
            }
        }

        /// <summary>
        /// Revokes the filter before exiting, ignoring revoke errors so the intended exit code is
        /// still returned.
        /// </summary>
        private static void OnExit(ExitCodes errorCode)
        {
            try
            {
                MessageFilterHandler.MessageFilter.Revoke();
            }
            catch (Exception e)
            {

            }

            Environment.Exit((int)errorCode);
        }
        #endregion
    }
}
