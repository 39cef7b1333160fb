using System;
using System.Drawing;
using System.Windows.Forms;

namespace Cynerix.MultilabGlobal.Service.General.Providers.Implementation
{
    /// <summary>
    /// A message box that answers with its default button by itself when nobody answers within
    /// Timeout.
    /// </summary>
    public static class TimeoutMessageBox
    {
        public static TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);

        public static DialogResult Show(IWin32Window window, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            DialogResult[] results = Results(buttons);
            // Clamped so a default beyond the shown buttons picks the last one. For example,
            // Button3 with YesNo gives No.
            int defaultIndex = Math.Min(results.Length - 1, defaultButton == MessageBoxDefaultButton.Button3 ? 2 : defaultButton == MessageBoxDefaultButton.Button2 ? 1 : 0);

            // This is the Windows Forms Timer, so Tick runs on the dialog's UI thread and may set
            // DialogResult directly. Timeout must be at least 1 ms, or setting Interval throws.
            using (Form form = new Form { Text = caption, FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false,
                                          StartPosition = FormStartPosition.CenterParent, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink })
            using (Timer timer = new Timer { Interval = (int)Timeout.TotalMilliseconds })
            {
                FlowLayoutPanel buttonPanel = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
                // The panel flows right to left, so the first control added sits rightmost. Adding
                // the buttons from last to first leaves the first result leftmost.
                for (int i = results.Length - 1; i >= 0; i--)
                {
                    // The button text is the enum name, for example "Yes".
                    Button button = new Button { Text = results[i].ToString(), DialogResult = results[i] };
                    buttonPanel.Controls.Add(button);
                    if (i == defaultIndex)
                        form.AcceptButton = button;
                }
                form.Controls.Add(new Label { Text = text, AutoSize = true, Padding = new Padding(12), MaximumSize = new Size(480, 0), Dock = DockStyle.Fill });
                form.Controls.Add(buttonPanel);

                timer.Tick += (s, e) =>
                {
                    timer.Stop();
                    // Setting DialogResult closes the modal form, so ShowDialog returns the
                    // default result.
                    form.DialogResult = results[defaultIndex];
                };
                // The timer starts on Shown, so the time counts from when the dialog appears, not
                // from when it is built.
                form.Shown += (s, e) => timer.Start();
                return form.ShowDialog(window);
            }
        }

        private static DialogResult[] Results(MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel: return new[] { DialogResult.OK, DialogResult.Cancel };
                case MessageBoxButtons.AbortRetryIgnore: return new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                case MessageBoxButtons.YesNoCancel: return new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                case MessageBoxButtons.YesNo: return new[] { DialogResult.Yes, DialogResult.No };
                case MessageBoxButtons.RetryCancel: return new[] { DialogResult.Retry, DialogResult.Cancel };
                // MessageBoxButtons.OK and any other value show only OK.
                default: return new[] { DialogResult.OK };
            }
        }
    }
}
