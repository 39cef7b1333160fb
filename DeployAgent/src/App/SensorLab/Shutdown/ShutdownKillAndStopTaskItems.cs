/*
 * Four shutdown steps, each a ShutdownTaskItem that gets its task, name and description from the
 * constructor and ends a process or service in Execute. The client kill ends one process. The
 * service kill tries a process-tree kill, falls back to a single-process kill, and on failure logs
 * and asks the task's package to reboot and continue. The driver kill and the service stop only
 * log their failures.
 */
namespace DeployAgent.App.SensorLab.Shutdown
{
    using DeployAgent.Logging;
    using DeployAgent.Utils;
    using System;
    using System.ComponentModel;
    using System.ServiceProcess;
    using System.Threading;

    public class ShutdownKillClientTaskItem : ShutdownTaskItem
    {
        public ShutdownKillClientTaskItem(ShutdownTask task) : base(task, "Client kill", "Shutting down the client")
        {
        }

        public override void Execute()
        {
            ProcessHelper.KillProcess("Cynerix.MultilabGlobal.Wpf.Client.exe");
        }
    }

    public class ShutdownKillServiceTaskItem : ShutdownTaskItem
    {
        private const string NAME = "Service kill";

        public ShutdownKillServiceTaskItem(ShutdownTask task) : base(task, "Service kill", "Shutting down the service")
        {
        }

        public override void Execute()
        {
            try
            {
                FunctionalHelper.Execute(delegate
                {
                    try
                    {
                        // The tree kill comes first. If it throws, a plain kill of the same
                        // executable is tried, and if that also fails, the tree-kill exception is
                        // the one rethrown.
                        ProcessHelper.KillProcessTree("Cynerix.MultilabGlobal.Service.Service.exe");
                    }
                    catch (Exception exception)
                    {
                        try
                        {
                            ProcessHelper.KillProcess("Cynerix.MultilabGlobal.Service.Service.exe");
                        }
                        catch
                        {
                            throw exception;
                        }
                    }
                }, 2);
            }
            catch (Exception killException)
            {
                // Any exception escaping FunctionalHelper.Execute is handled here: it is logged
                // and passed to the package as a reboot-and-continue under the item's name, so
                // Execute itself does not throw.
                Logger.Instance.Log("failed to kill service: " + killException.Message, Priority.Medium, Severity.Warning);
                base.Task.Package.RebootAndContinue("Service kill", -1);
            }
        }
    }

    public class ShutdownKillWssteelDriverTaskItem : ShutdownTaskItem
    {
        public ShutdownKillWssteelDriverTaskItem(ShutdownTask task) : base(task, "Wireless steel driver kill", "Shutting down the wireless steel driver")
        {
        }

        public override void Execute()
        {
            try
            {
                FunctionalHelper.Execute(delegate
                {
                    ProcessHelper.KillProcess("wlsteeldrv.exe");
                    // The half-second pause follows every kill inside the delegate, which
                    // FunctionalHelper.Execute receives with a count of 3.
                    Thread.Sleep(500);
                }, 3);
            }
            catch (Exception exception)
            {
                // Unlike the service kill, a failure here requests no reboot.
                Logger.Instance.Log("failure killing wssteel driver", exception, Priority.Low, Severity.Warning);
            }
        }
    }

    public class ShutdownStopServiceTaskItem : ShutdownTaskItem
    {
        public ShutdownStopServiceTaskItem(ShutdownTask task) : base(task, "Service stop", "Stopping the service")
        {
        }

        public override void Execute()
        {
            try
            {
                ServiceController service = new ServiceController("MLGService");
                ServiceHelper.EnsureStopped("MLGService", TimeSpan.FromSeconds(60.0));
                // This runs only after EnsureStopped returns, so a stop that throws leaves the
                // start mode unchanged.
                ServiceHelper.ChangeStartMode(service, ServiceStartMode.Manual);
            }
            catch (Exception exception)
            {
                try
                {
                    Win32Exception win32Exception = exception.InnerException as Win32Exception;
                    // Only an inner Win32Exception with native code 0x424 is dropped without
                    // logging. Any other exception is rethrown into the surrounding try and logged
                    // there, so Execute never throws.
                    if ((win32Exception == null) || (win32Exception.NativeErrorCode != 0x424))
                    {
                        throw;
                    }
                }
                catch (Exception stopException)
                {
                    Logger.Instance.Log("failure stopping service", stopException, Priority.Low, Severity.Warning);
                }
            }
        }
    }
}
