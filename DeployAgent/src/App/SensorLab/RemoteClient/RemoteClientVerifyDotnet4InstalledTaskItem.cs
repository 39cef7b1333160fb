/*
 * Fails the step unless Environment.Version, the CLR version running this agent, is 4.0.x; for
 * example, 4.0.30319 passes while 2.0.50727 throws PlatformNotSupportedException.
 */
using System;

namespace DeployAgent.App.SensorLab.RemoteClient
{
    public class RemoteClientVerifyDotnet4InstalledTaskItem : RemoteClientTaskItem
    {
        public RemoteClientVerifyDotnet4InstalledTaskItem(RemoteClientTask task) : base(task, "Remote Check dotnet", "Checking installed .NET Framework versions") { }

        public override void Execute()
        {
            var version = Environment.Version;
            if (version.Major != 4 || version.Minor != 0)
            {
                throw new PlatformNotSupportedException(@"CLR v" + version.ToString() + @" is not supported. Please install v4.0.*");
            }
        }
    }
}
