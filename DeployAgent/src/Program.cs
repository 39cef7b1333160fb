/*
 * Drives the agent from launch to exit. It parses the arguments, may relaunch itself from the
 * system drive or with administrator rights, removes any resume shortcut from the common Startup
 * folder, builds the package, asks for confirmation, and then runs the package on a worker thread
 * behind a progress window. The outcome travels through Environment.ExitCode. OnExit reads that
 * code to decide whether the run failed and, if so, closes DebugView, offers a previous agent from
 * a zip on C:\ or opens cmd.exe. The handover codes in the 2000 range are not treated as failures.
 * RebootAndContinue adds a Startup shortcut with new arguments so that the agent resumes after the
 * reboot.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Security.Principal;

using Cynerix.iM2.General.Utils;
using DeployAgent.Core;
using DeployAgent.Logging;
using DeployAgent.Utils;
using DeployAgent.Logging.Adapter;
using DeployAgent.View;
using Cynerix.MultilabGlobal.Service.General.Dialogs;
using DeployAgent.Configuration;
using System.Linq;
using System.Management;
using System.ComponentModel;

namespace DeployAgent
{
    internal static class Program
    {
        internal const string DEPLOYAGENT_STARTUP_NAME = "DeployAgent";
        internal const string DEPLOYAGENT_FALLBACK_FOLDER = "DeployAgent_OLD";

        /// <summary>
        /// _exiting lets OnExit run its body only once, even though both DomainUnload and
        /// ApplicationExit call it. _dbgview records that this process launched DebugView itself,
        /// and only in that case is DebugView killed.
        /// </summary>
        static volatile bool _exiting;
        static volatile bool _dbgview;

        #region main entry

        [STAThread]
        private static void Main(string[] args)
        {
            // Visual styles must be enabled before any window is created, including the help popup
            // and the splash.
            EnsureGdiCompliant();

            // The logger is set up before anything else so that every later step, the restarts
            // included, can log.
            InitializeLogger();
            Commandline.Parse(args);

            if (Commandline.DisplayHelpText)
            {
                Prompt.Popup(Commandline.HelpText,
                                "Deploy Agent",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Asterisk);
                return;
            }

            // The exit hooks are registered only after the help branch, so returning after showing
            // help never reaches OnExit.
            AttachToCurrentProcess();
            AttachExceptionHandlers();

            EnsurePrimaryDriveBootAsync(); // async to prompt a splash screen while copying
            EnsureAdminPermissions();     // do not move above priamry drive boot as we may end up in a boot loop

            DebugViewInterop();
            CleanStartupFolder();  // delete a startup link if exist (no matter where it got added from)

            InitializePackageProvider();

            // Building the package also subscribes the logging handlers on the package, on each of
            // its tasks and on each task item.
            Package package = CreatePackage();

            PromptUserDeployment(package);

            // Application.Run blocks until the Shell form closes, and the form closes after the
            // package has finished on a worker thread.
            Application.Run(AttachUI(package));
        }

        static void OnExit()
        {
            if (_exiting) return;
            _exiting = true;

            // close DebugView instance
            var shouldKillDebugView = System.Environment.ExitCode != (int)ExitCodes.OK &&
                                      System.Environment.ExitCode != (int)ExitCodes.ERROR_RESTART_PRIVILIGED &&
                                      System.Environment.ExitCode != (int)ExitCodes.ERROR_RESTART_REBOOT &&
                                      System.Environment.ExitCode != (int)ExitCodes.ERROR_RESTART_SYSTEMDRIVE;
            

            // DebugView is killed only on a failure exit, and only when this process started it.
            // On a handover the relaunched agent finds the running DbgView and reuses it. Example:
            // exit code 3003 with _dbgview set kills the first DbgView process found.
            if (_dbgview && shouldKillDebugView)
            {
                try
                {
                    var debugViews = Process.GetProcessesByName("DbgView");
                    if (debugViews != null && debugViews.Length != 0)
                    {
                        debugViews[0].Kill();
                    }
                }
                catch { }
            }

            // cleanup and prompt optionally
            if (shouldKillDebugView)
            {
                bool requireCmd = false;
                // On HMI or unknown machines that are not running from the fallback folder, the
                // previous agent is offered and that step decides requireCmd. On other machines,
                // -p alone opens cmd.exe.
                if (Conditions.MustProbePreviousAgentOnFailure())
                {
                    ProbeAndRunPreviousAgent(ref requireCmd);
                }
                else if (Commandline.CmdOnExit)
                {
                    requireCmd = true;
                }
                if (requireCmd)
                {
                    Process.Start("cmd.exe");
                }
            }
            // The logger is disposed last so that the steps above can still log.
            Logger.Instance.Dispose();
        }

        private static void ProbeAndRunPreviousAgent(ref bool requireCmd)
        {
            // Looks for DeployAgent.zip under C:\. If the user agrees, it extracts the zip into a
            // temp directory whose path ends in DeployAgent_OLD\DeployAgent.zip and starts the
            // extracted DeployAgent.exe elevated with this process's command line. requireCmd
            // becomes true only when -p was given and the fallback was declined or failed.
            // Exceptions are logged and not rethrown, because this runs during exit.
            try
            {
                // check current drive for zip file
                var zip = FolderHelper.GetFilePath("C:\\", "DeployAgent.zip");
                if (zip != null)
                {
                    if (Prompt.Popup(@"A previous version of the deploy agent was found. You may choose to re-install that version. Do you wish to run it ? Press Yes to confirm, No to cancel.",
                                    "Deploy Agent",
                                    MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        //  extract into temp path
                        var temp = Path.Combine(Path.GetTempPath(), Path.Combine(DEPLOYAGENT_FALLBACK_FOLDER, "DeployAgent.zip"));
                        if (Directory.Exists(temp))
                        {
                            // Any earlier extraction is made writable and then deleted, so that
                            // old files do not mix with the new copy.
                            FolderHelper.TryMakeReadWritable(temp, true);
                        }
                        if (Directory.Exists(temp))
                        {
                            Directory.Delete(temp, true);
                        }

                        ZipHelper.UnzipFile(zip, temp, null);

                        // restart process
                        // find exe in temp
                        var newExe = FolderHelper.GetFilePath(temp, "DeployAgent.exe");
                        if (newExe == null)
                        {
                            throw new FileNotFoundException("failed finding DeployAgent.exe in " + temp);
                        }
                        Process.Start(new ProcessStartInfo(newExe)
                        {
                            Arguments = Environment.CommandLine,
                            Verb = "runas", // restart with privileges
                        });
                    }
                    else
                    {
                        if (Commandline.CmdOnExit)
                        {
                            requireCmd = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Log("failure in fallback procedure after deploy agent failed", ex, Priority.Medium, Severity.Warning);
                if (Commandline.CmdOnExit)
                {
                    requireCmd = true;
                }
            }
        }

        internal static bool Reboot()
        {
            // Waits three seconds, starts an immediate restart and waits for shutdown.exe, then
            // exits with OK so that OnExit does not treat the reboot as a failure. If any of this
            // throws, it returns false instead.
            try
            {
                Logger.Instance.Log("Reboot initiated", Priority.Medium, Severity.Information);
                System.Threading.Thread.Sleep(3000);

                Process.Start("ShutDown", "/r /t 0").WaitForExit();

                System.Threading.Thread.Sleep(1000);
                Environment.Exit((int)ExitCodes.OK);
                return true;
            }
            catch
            {
                return false;
            }
        }

        internal static void RebootAndContinue(string args)
        {
            // The shortcut in the common Startup folder launches this executable with args after
            // the reboot. CleanStartupFolder deletes the shortcut on that next start, so the
            // resume happens once.
            LinkHelper.CreateLink(
                // target path, name and working directory
                FolderHelper.GetFolder(SpecialFolders.CSIDL_COMMON_STARTUP), DEPLOYAGENT_STARTUP_NAME,Application.ExecutablePath,
                args,
                // no  description/hotkey/icon
                null, null);

            if (!Reboot()) // on error, close
            {
                // OnExit treats ERROR_RESTART_REBOOT like a restart and skips the failure path.
                Environment.Exit((int)ExitCodes.ERROR_RESTART_REBOOT);
            }

        }

        #endregion

        #region startup

        static void EnsureGdiCompliant()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
        }

        #region exit codes

        /// <summary>
        /// Codes 2000 to 2002 mean another instance took over: an elevated copy, a start after
        /// reboot, or a copy on the system drive. OnExit does not treat them as failures. Codes
        /// 3002 to 3004 mark a cancel by the user, a failed package and an internal error.
        /// </summary>
        public enum ExitCodes : int
        {
            OK = 0,
            ERROR_RESTART_PRIVILIGED = 2000,
            ERROR_RESTART_REBOOT = 2001,
            ERROR_RESTART_SYSTEMDRIVE = 2002,
            ERROR_USER_CANCELLED = 3002,
            ERROR_PACKAGE_FAILED = 3003,
            ERROR_INTERNAL_FAILURE = 3004,
        }
        #endregion

        static void InitializeLogger()
        {
            Logger.Instance = new EnterpriseLogAdapter();
            // create output folder early on in case bootup fails (for user to spot easy)
            FolderHelper.TryCreateFolder("c:\\MLG\\deploy");
        }

        static void EnsureAdminPermissions()
        {
            // check admin permissions and restart if not
            bool runningWithPermissions = false;
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            if (principal.IsInRole(WindowsBuiltInRole.Administrator))
            {
                runningWithPermissions = true;
            }
            // The relaunch is skipped under a debugger. Otherwise the elevated copy receives this
            // process's command line, and this process exits with ERROR_RESTART_PRIVILIGED, which
            // OnExit treats as a handover.
            if (!runningWithPermissions && !Debugger.IsAttached)
            {
                // if not with permissions and not debugging, then restart with permissions
                ProcessStartInfo processInfo = new ProcessStartInfo(Application.ExecutablePath);
                // propagate rest of command line
                processInfo.Arguments = Environment.CommandLine;
                // runas = with permissions
                processInfo.Verb = "runas";
                Process.Start(processInfo);
                Environment.Exit((int)ExitCodes.ERROR_RESTART_PRIVILIGED);
            }
        }

        static void EnsurePrimaryDriveBootAsync()
        {
            // ensure we boot from primary drive (i.e. drive that windows is installed onto) to allow "copy at boot" option to work if we need to perform a reboot
            if (Conditions.MustRunFromPrimaryDrive())
            {
                string systemDrive = SystemInfo.SystemDrive;
                string executingDrive = Diskspace.GetDrive(Path.GetDirectoryName(Assembly.GetAssembly(typeof(Program)).Location));
                // Drive letters are compared ignoring case and any trailing colon, so "C:" and "c"
                // match. The copy starts only when the two drives differ.
                if (!string.Equals(systemDrive.Trim().TrimEnd(':'), executingDrive.Trim().TrimEnd(':'), System.StringComparison.OrdinalIgnoreCase))
                {
                    bool shouldExit = false;
                    Exception bad = null;
                    var splash = new Splash();
                    // The worker posts back through this context to dispose the splash. That ends
                    // the Application.Run below and lets Main continue.
                    var ctx = System.Threading.SynchronizationContext.Current ?? new WindowsFormsSynchronizationContext();
                    System.Threading.ThreadPool.QueueUserWorkItem(_ => {
                        try
                        {
                            shouldExit = EnsurePrimaryDriveBoot();
                        }
                        catch (Exception ex)
                        {
                            bad = ex;
                        }
                        finally
                        {
                            ctx.Post(__ =>
                            {
                                try { splash.Dispose(); } catch { }
                            }, null);
                        }
                    });

                    // Blocks until the worker has disposed the splash. bad and shouldExit are read
                    // only after that point, when the worker has finished setting them.
                    Application.Run(splash);
                    if (bad != null)
                    {
                        Logger.Instance.Log("Failure copying files", bad, Priority.Critical, Severity.Critical);
                        Prompt.Popup("Failure copying files: " + bad.Message, "Failure copying files",
                                       MessageBoxButtons.OK,
                                       MessageBoxIcon.Error);
                        // A copy failure ends the process with ERROR_INTERNAL_FAILURE, which
                        // OnExit handles as a failure.
                        Environment.Exit((int)ExitCodes.ERROR_INTERNAL_FAILURE);
                    }
                    else if (shouldExit)
                    {
                        // After a successful copy the relaunched instance takes over, and this one
                        // exits with a handover code.
                        Environment.Exit((int)ExitCodes.ERROR_RESTART_SYSTEMDRIVE);
                    }
                }
            }
        }
        static bool EnsurePrimaryDriveBoot()
        {
            // Repeats the drive check on the worker thread. It then copies the whole executable
            // folder to DeployAgent under local application data and starts that copy elevated. It
            // returns true when it started a relaunch and false when it already runs on the system
            // drive.
            string systemDrive = SystemInfo.SystemDrive;
            string executingDriveFolder = Path.GetDirectoryName(Assembly.GetAssembly(typeof(Program)).Location);
            string executingDrive = Diskspace.GetDrive(executingDriveFolder);
            if (!string.Equals(systemDrive.Trim().TrimEnd(':'), executingDrive.Trim().TrimEnd(':'), System.StringComparison.OrdinalIgnoreCase))
            {
                WaitForPreviousInstanceToStop();

                // copy to primary drive and restart (since we may need to reboot and must ensure the "copy at boot" process will succeed)
                string localDrive = Path.Combine(FolderHelper.GetFolder(Environment.SpecialFolder.LocalApplicationData), DEPLOYAGENT_STARTUP_NAME);
                // Any earlier copy is deleted first, so the new folder holds only the current
                // files.
                if (System.IO.Directory.Exists(localDrive))
                {
                    FolderHelper.TryMakeReadWritable(localDrive, true); //readonly from cd
                    System.IO.Directory.Delete(localDrive, true);
                }
                FolderHelper.TryCreateFolder(localDrive);
                FolderHelper.CopyFolder(executingDriveFolder, localDrive, true, true);

                // restart
                ProcessStartInfo processInfo = new ProcessStartInfo(FolderHelper.GetFilePath(localDrive, "DeployAgent.exe"));
                // propagate rest of command line
                processInfo.Arguments = Environment.CommandLine;
                // runas = with permissions
                processInfo.Verb = "runas";
                Process.Start(processInfo);
                return true;
            }
            return false;
        }

        // needed to make sure that cd based agent is closed so we may write to cd
        static void WaitForPreviousInstanceToStop()
        {
            try
            {
                // Polls once a second while more than one process has this process's name. The
                // timeout exception is caught below and only logged, so the caller goes on with
                // the copy anyway.
                int max = 0;
                var processes = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
                while (processes != null && processes.Length > 1)
                {
                    System.Threading.Thread.Sleep(1000);
                    processes = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
                    max++;
                    // max wait is 60 secs, then you're just bad, killing may cause other issues
                    if (max == 60)
                    {
                        throw new TimeoutException("Second instance still running after 60 sec");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Log("Failure waiting for previous instance to stop", ex, Priority.High, Severity.Warning);
            }
        }

        static void AttachToCurrentProcess()
        {

            // Both events lead to OnExit, which guards itself with _exiting so that its cleanup
            // runs once.
            AppDomain.CurrentDomain.DomainUnload += new EventHandler((object sender, EventArgs e) => OnExit());
            Application.ApplicationExit += new EventHandler((object sender, EventArgs e) => OnExit());
        }

        static void AttachExceptionHandlers()
        {
            // Without a debugger, exceptions on the UI thread and unhandled exceptions go to
            // HandleException. Under a debugger they surface as usual.
            if (!Debugger.IsAttached)
            {
                Application.ThreadException += new System.Threading.ThreadExceptionEventHandler((object sender, System.Threading.ThreadExceptionEventArgs e) => HandleException(sender, e.Exception));
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler((object sender, UnhandledExceptionEventArgs e) => HandleException(sender, e.ExceptionObject as Exception));
            }
        }

        static void DebugViewInterop()
        {
            // DebugView is optional, so a failure to start it is logged and startup goes on.
            try
            {
                EnsureDebugView();
            }
            catch (Exception ex)
            {
                Logger.Instance.Log("failure attaching debugview: " + ex.Message, ex, Priority.Low, Severity.Warning);
            }

        }

        static void CleanStartupFolder()
        {
            try
            {
                string startup = FolderHelper.GetFolder(SpecialFolders.CSIDL_COMMON_STARTUP);
                // The shortcut is deleted only if its file exists, so a normal start with no
                // pending resume does nothing here.
                if ((new System.IO.FileInfo(LinkHelper.GetFullLinkPath(startup, DEPLOYAGENT_STARTUP_NAME))).Exists)
                {
                    LinkHelper.DeleteLink(startup, DEPLOYAGENT_STARTUP_NAME);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Log("failure deleting startup link: " + ex.Message, ex, Priority.High, Severity.Warning);
            }
        }

        static void InitializePackageProvider()
        {
            // Without -f, PackageProvider.Instance keeps the provider it already has. With -f, it
            // is replaced by a ReflectionPackageProvider built from the given name.
            if (Commandline.PackageFactory != null)
            {
                PackageProvider.Instance = new ReflectionPackageProvider(Commandline.PackageFactory);
            }
        }

        static Package CreatePackage()
        {
            var package = PackageProvider.Instance.Package;
            AttachToPackage(package);
            return package;
        }

        static void PromptUserDeployment(Package package)
        {
            // Skipped entirely with -s. On Cancel the exit code is set to ERROR_USER_CANCELLED,
            // and OnExit is called before Environment.Exit so that its failure path runs with that
            // code.
            if (!Commandline.SuppressConfirmation
                && Prompt.Popup(string.Format("{0} is about to be deployed. Press Ok to confirm deployment, Cancel to abort.", package.Name),
                                "Package Deployment",
                                    MessageBoxButtons.OKCancel,
                                    MessageBoxIcon.Asterisk) == DialogResult.Cancel)
            {
                Prompt.Popup(string.Format(@"Attention !

The package did not get deployed. Run this setup if you wish to deploy at a later time."), "Package deployment", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Environment.ExitCode = (int)ExitCodes.ERROR_USER_CANCELLED;
                OnExit();
                Environment.Exit(Environment.ExitCode);
            }
        }
        #endregion

        static Shell AttachUI(Package package)
        {
            Shell mainForm = new Shell();
            // This context is created on the UI thread before Application.Run. The progress
            // control uses it, and so does the worker when it closes the form after the package
            // returns.
            var ctx = new WindowsFormsSynchronizationContext();
            mainForm.Text = package.Description + " v" + Assembly.GetAssembly(typeof(Program)).GetName().Version.ToString();
            mainForm.StartPosition = FormStartPosition.CenterScreen;
            var packageControl = new PackageProgressControl(package, ctx);
            packageControl.Dock = DockStyle.Fill;
            mainForm.Controls.Add(packageControl);
            // run package and close interface when done
            mainForm.Load += new EventHandler((_0, _1) =>
            {

                // The package runs on a pool thread so the form stays responsive. The StopRunning
                // handler is added before the run starts, so a failure shows a message box and
                // sets ERROR_PACKAGE_FAILED. OnExit sees that code once the closed form ends
                // Application.Run.
                System.Threading.ThreadPool.QueueUserWorkItem(_ =>
                {
                    package.StopRunning += new EventHandler<StopRunningEventArgs>((_sender, _e) =>
                    {
                        if (_e.HasError)
                        {
                            Logger.Instance.LogFormat("package \"{0}\" failed to deploy", _e.Error, Priority.High, Severity.Critical, package.Name);
                            var error = "Deployment failed. Notify Mitalia DrariTor with the error details." + Environment.NewLine + Environment.NewLine + "Error details:" + Environment.NewLine + _e.Error.Message;
                            Win32Exception win32exception = _e.Error as Win32Exception;
                            if (win32exception != null)
                            {
                                error += Environment.NewLine + "Win32 error = " + win32exception.NativeErrorCode.ToString();
                            }
                            Prompt.Popup(error, "Package deployment",
                                          MessageBoxButtons.OK,
                                          MessageBoxIcon.Error);
                            Environment.ExitCode = (int)ExitCodes.ERROR_PACKAGE_FAILED;
                        }
                    });
                    // install package from here
                    if (Commandline.TaskItemFrom != null)
                    {
                        // With -t the run resumes from that task item, as after a reboot; without
                        // it the whole package runs.
                        var logMessage = "Continue installation as of TaskItem '" + Commandline.TaskItemFrom + "'";
                        Logger.Instance.Log(logMessage, Priority.High, Severity.Information);
                        package.RunFrom(Commandline.TaskItemFrom);
                    }
                    else
                    {
                        package.Run();
                    }

                    // close ui when done
                    ctx.Post(__ => mainForm.Close(), null);
                });
            });

            return mainForm;
        }

        static void _StopRunning(object sender, StopRunningEventArgs e)
        {
            // Shared by the package, its tasks and its task items. The sender's type name and
            // RunnableBase Name go into the message, and GetSeverity picks the level from the
            // sender's type.
            if (e.HasError)
            {
                Logger.Instance.LogFormat("{0} \"{1}\" completed with error",
                                            e.Error,
                                            Priority.High,
                                            GetSeverity(sender, true),
                                            sender.GetType().Name, (sender as RunnableBase).Name);
            }
            else
            {
                Logger.Instance.LogFormat("{0} \"{1}\" completed",
                                            Priority.Medium,
                                            GetSeverity(sender, false),
                                            sender.GetType().Name, (sender as RunnableBase).Name);
            }
        }

        static void _StartRunning(object sender, EventArgs e)
        {
            Logger.Instance.LogFormat("{0} \"{1}\" started",
                                        Priority.Medium,
                                        GetSeverity(sender, false),
                                        sender.GetType().Name, (sender as RunnableBase).Name);
        }

        static void _Skipped(object sender, EventArgs e)
        {
            Logger.Instance.LogFormat("{0} \"{1}\" skipped",
                                        Priority.Medium,
                                        GetSeverity(sender, false),
                                        sender.GetType().Name, (sender as RunnableBase).Name);
        }
        private static Severity GetSeverity(object item, bool hasError)
        {
            // The type tests run in the order Package, Task, TaskItem, and the first match
            // decides. Any other sender falls back to Warning or Trace. Example: a failed Task
            // logs as Error, and a package that completes logs as Notice.
            if (item is Package)
            {
                return hasError ? Severity.Alert : Severity.Notice;
            }
            if (item is Task)
            {
                return hasError ? Severity.Error : Severity.Information;
            }
            if (item is TaskItem)
            {
                return hasError ? Severity.Error : Severity.Debug;
            }
            return hasError ? Severity.Warning : Severity.Trace;
        }

        static void HandleException(object sender, Exception exception)
        {
            // The exit code is set before the popup, so when the process ends OnExit sees
            // ERROR_INTERNAL_FAILURE and runs its failure path.
            System.Environment.ExitCode = (int)ExitCodes.ERROR_INTERNAL_FAILURE;
            Logger.Instance.Log("unhandled application error", exception, Priority.Critical, Severity.Fatal);
            Prompt.Popup("An internal error prevents the application from running further. The application terminates after pressing Ok." + Environment.NewLine + Environment.NewLine + "Error details:" + Environment.NewLine + exception.Message, "Package deployment",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
        }

        static void AttachToPackage(Package package)
        {
            // attach to log state to enable output
            package.StartRunning += new EventHandler(_StartRunning);
            package.StopRunning += new EventHandler<StopRunningEventArgs>(_StopRunning);
            package.Skipped += new EventHandler(_Skipped);

            // Handlers are attached to the tasks and task items that exist when the package is
            // created, on all three levels.
            foreach (var task in package.Tasks)
            {
                // attach to log state to enable output
                task.StartRunning += new EventHandler(_StartRunning);
                task.StopRunning += new EventHandler<StopRunningEventArgs>(_StopRunning);
                task.Skipped += new EventHandler(_Skipped);

                foreach (var taskItem in task.TaskItems)
                {
                    // attach to log state to enable output
                    taskItem.StartRunning += new EventHandler(_StartRunning);
                    taskItem.StopRunning += new EventHandler<StopRunningEventArgs>(_StopRunning);
                    taskItem.Skipped += new EventHandler(_Skipped);
                }
            }
        }

        static void EnsureDebugView()
        {
            // Acts only when the RunDebugView app setting is "1". A DbgView process that is
            // already running is reused without setting _dbgview, so OnExit leaves it running.
            if (System.Configuration.ConfigurationManager.AppSettings["RunDebugView"] == "1")
            {
                Process debugView = null;
                var debugViews = Process.GetProcessesByName("DbgView");
                if (debugViews != null && debugViews.Length != 0)
                {
                    debugView = debugViews[0];
                }
                if (debugView == null)
                {
                    debugView = new Process();
                    debugView.StartInfo = new ProcessStartInfo();
                    debugView.StartInfo.FileName = @"C:\MLG\Debug Tools\Debug View\Dbgview.exe";
                    debugView.StartInfo.UseShellExecute = false;
                    debugView.StartInfo.CreateNoWindow = true;
                    debugView.StartInfo.WindowStyle = ProcessWindowStyle.Minimized;
                    debugView.Start();
                    // WaitForInputIdle gives DebugView time to create its window before the search
                    // below for its visible windows.
                    debugView.WaitForInputIdle();
                    _dbgview = true;
                }

                // move dbg view to minimized to avoid confusion
                var windows = WindowHelper.GetVisibleWindows().Where(w => w.ProcessId == debugView.Id).ToArray();
                if (windows != null && windows.Length != 0)
                {
                    windows[0].Minimize();
                }
            }
        }

        internal static string GetTempPath(string fileName, System.IO.Stream stream)
        {
            // Writes the stream's text to fileName in the temp folder, replacing any file already
            // there. The outer using disposes the stream the caller passed in.
            if (stream == null)
            {
                throw new ArgumentNullException("stream not set");
            }

            string resultPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), fileName);
            using (stream)
            {
                using (System.IO.FileStream s = new System.IO.FileStream(resultPath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None))
                {
                    using (System.IO.StreamReader r = new System.IO.StreamReader(stream))
                    {
                        using (System.IO.StreamWriter w = new System.IO.StreamWriter(s))
                        {
                            w.Write(r.ReadToEnd());
                        }
                    }
                }
            }
            return resultPath; // caller should delete after use
        }

        internal static string GetTempPath(string fileName, string content)
        {
            // Writes content directly to fileName in the temp folder. FileMode.Create replaces any
            // file already at that path.
            string resultPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), fileName);
            using (System.IO.FileStream s = new System.IO.FileStream(resultPath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None))
            {
                using (System.IO.StreamWriter w = new System.IO.StreamWriter(s))
                {
                    w.Write(content);
                }
            }
            return resultPath; // caller should delete after use
        }
    }
}
