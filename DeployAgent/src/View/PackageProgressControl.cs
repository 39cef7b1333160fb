using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DeployAgent.Core;

namespace DeployAgent.View
{
    /// <summary>
    /// Shows the running task and task item of a package and how many items are done. The package
    /// runs on another thread, so every change is posted through the UI context.
    /// </summary>
    public class PackageProgressControl : UserControl
    {
        private readonly SynchronizationContext _context;
        private readonly Label _task = new Label { Dock = DockStyle.Top, Height = 30, Font = new System.Drawing.Font(Control.DefaultFont, System.Drawing.FontStyle.Bold) };
        private readonly Label _item = new Label { Dock = DockStyle.Top, Height = 30 };
        private readonly ProgressBar _progress = new ProgressBar { Dock = DockStyle.Top, Height = 24 };

        public PackageProgressControl(Package package, SynchronizationContext context)
        {
            _context = context;
            Padding = new Padding(12);
            Controls.Add(_progress);
            Controls.Add(_item);
            Controls.Add(_task);
            _task.Text = package.Description;
            _progress.Maximum = Math.Max(1, package.Tasks.Sum(t => t.TaskItems.Count));

            foreach (var task in package.Tasks)
            {
                var current = task;
                task.StartRunning += (s, e) => Post(() => _task.Text = current.Description);
                // A skipped task raises nothing for its items, so they are all counted here.
                task.Skipped += (s, e) => Post(() => Advance(current.TaskItems.Count));
                foreach (var item in task.TaskItems)
                {
                    var step = item;
                    item.StartRunning += (s, e) => Post(() => _item.Text = step.Description + " ..");
                    item.Skipped += (s, e) => Post(() => Advance(1));
                    item.StopRunning += (s, e) => Post(() =>
                    {
                        if (e.HasError)
                        {
                            _item.Text = step.Description + ": failed";
                        }
                        Advance(1);
                    });
                }
            }
            package.StopRunning += (s, e) => Post(() => _task.Text = package.Description + (e.HasError ? ": failed" : ": done"));
        }

        private void Advance(int items)
        {
            _progress.Value = Math.Min(_progress.Maximum, _progress.Value + items);
        }

        private void Post(Action action)
        {
            _context.Post(_ => action(), null);
        }
    }
}
