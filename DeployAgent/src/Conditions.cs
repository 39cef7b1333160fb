/*
 * Decides two things from the machine type that SensorLabPackage resolves and from the agent's own
 * folder: whether startup must move to the system drive, and whether a failed run should offer the
 * previous agent. HMI and unknown machines answer yes to both, unless the agent already runs from
 * the fallback folder.
 */
using System;
using DeployAgent.App.SensorLab;

namespace DeployAgent
{
    internal static class Conditions
    {
        /// <remarks>by default required for HMIs only</remarks> 
        internal static bool MustRunFromPrimaryDrive()
        {
            var machine = SensorLabPackage.ResolveMachineType();
            if (machine == SensorLabPackage.MachineType.HMI || machine == SensorLabPackage.MachineType.Unknown)
            {
                return true;
            }
            return false;
        }


        /// <remarks>by default required for HMIs only</remarks> 
        internal static bool MustProbePreviousAgentOnFailure()
        {
            var path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(typeof(Conditions)).Location);
            // A copy that runs from the fallback folder answers false, so it does not offer itself
            // as the fallback again. The test is a case-insensitive substring match on the
            // directory path.
            if (path.ToLower().Contains(Program.DEPLOYAGENT_FALLBACK_FOLDER.ToLower()))
            {
                return false;
            }

            var machine = SensorLabPackage.ResolveMachineType();
            if (machine == SensorLabPackage.MachineType.HMI || machine == SensorLabPackage.MachineType.Unknown)
            {
                return true;
            }
            return false;
        }
    }
}
