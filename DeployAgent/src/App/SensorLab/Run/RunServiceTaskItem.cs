/*
 * Makes sure the MLGService Windows service is running, passing a 60-second limit to
 * ServiceHelper.EnsureRunning.
 */
using System;
using DeployAgent.Utils;

namespace DeployAgent.App.SensorLab.Run
{
    public class RunServiceTaskItem : RunTaskItem
    {
        public RunServiceTaskItem(RunTask task) : base(task, "Service run", "Running the service") { }

        public override void Execute()
        {
            ServiceHelper.EnsureRunning("MLGService", TimeSpan.FromSeconds(60));
        }
    }
}
