/*
 * Top of the run hierarchy: a Package owns an ordered list of Task objects and runs them one after
 * another, either all of them through Run and DoRun or resuming at a named task item through
 * RunFrom. Each task's StopRunning is wired to a handler that rethrows the task's error, so the
 * first failing task ends the loop and its error surfaces in the package's own StopRunning event.
 * InstallFolder and IncludeFolder resolve app-setting paths against the application startup
 * folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DeployAgent.Core
{
	public class Package : RunnableBase
	{
		#region Fields

		List<Task> _tasks;

		#endregion

		#region Constructors

		public Package(string name, string description = null, params Task[] tasks)
			: base(name, description)
		{
			_tasks = new List<Task>();

			if (tasks != null)
			{
				foreach (Task task in tasks)
				{
					if (task != null)
					{
						_tasks.Add(task);
					}
				}
			}
		}

		#endregion

        #region Properties

        public virtual string InstallFolder
        {
            get 
            {
                // A relative setting is combined with the startup path, and a folder that does not
                // exist falls back to the startup path itself; for example "Install" becomes
                // StartupPath\Install if that folder exists, else StartupPath. The setting must be
                // present, since Path.Combine rejects null.
                string installFolder = System.Configuration.ConfigurationManager.AppSettings["InstallFolder"];
				if (!System.IO.Path.IsPathRooted(installFolder))
				{
					installFolder = System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, installFolder);
				}
				if (!System.IO.Directory.Exists(installFolder))
				{
					installFolder = System.Windows.Forms.Application.StartupPath;
				}

                return installFolder; 
            }
        }
        public virtual string IncludeFolder
        {
            get 
            {
                string includeFolder = System.Configuration.ConfigurationManager.AppSettings["IncludeFolder"];
                if (!System.IO.Path.IsPathRooted(includeFolder))
                {
					includeFolder = System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, includeFolder);
                }
                if (!System.IO.Directory.Exists(includeFolder))
                {
					includeFolder = System.Windows.Forms.Application.StartupPath;
                }
                return includeFolder;
            }
        }
        public List<Task> Tasks
        {
            get { return _tasks; }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Throwing here raises the task's error out of that task's Run, because Run raises
        /// StopRunning in its finally block; the exception ends the package loop and is caught by
        /// the package's own Run or RunFrom.
        /// </summary>
        private void task_StopRunning(object sender, StopRunningEventArgs e)
        {
            if (e.HasError)
            {
                throw e.Error;
            }
        }

        #endregion

        #region Methods

        protected override void DoRun()
        {
            foreach (Task task in _tasks)
            {
                // Without this handler a failing task would only report its error through the
                // event, and the next task would still run.
                task.StopRunning += new System.EventHandler<StopRunningEventArgs>(task_StopRunning);
                task.Run();
            }
        }

        /// <summary>
        /// Resumes at the task item named taskItemName: tasks before the one that contains it are
        /// marked skipped, that task resumes through Task.RunFrom, and every later task runs in
        /// full. Example: with tasks A(a1,a2), B(b1,b2) and C, RunFrom("b2") skips A, skips b1,
        /// runs b2, then runs C. If no task holds the name, every task is skipped.
        /// </summary>
        public void RunFrom(string taskItemName)
        {
            System.Exception exception = null;
            try
            {
                if (ShouldRun())
                {
                    RaiseStartRunning();
                    bool continueRun = false;
                    foreach (Task task in _tasks)
                    {
                        task.StopRunning += new System.EventHandler<StopRunningEventArgs>(task_StopRunning);

                        if (continueRun)
                        {
                            task.Run();
                            continue;
                        } 
                        else if (task.TaskItems.Where(x => x.Name == taskItemName).Count() > 0)
                        {
                            task.RunFrom(taskItemName);
                            continueRun = true;
                        }
                        else
                        {
                            task.RaiseSkipped();
                        }
                    }
                }
            }
            catch (System.Exception error)
            {
                exception = error;
            }
            finally
            {
                RaiseStopRunning(exception);
            }
        }

        #endregion

        #region IDisposable

        public override void Dispose()
        {
            foreach (Task task in _tasks)
            {
                task.Dispose();
            }
            _tasks.Clear();

            // Disposes each task first, which clears their events and item references, then clears
            // the package's own events.
            base.Dispose();
        }

        #endregion
    }
}
