using System.Windows.Forms;

namespace Cynerix.MultilabGlobal.Service.General.Dialogs
{
    ///<summary>
    /// Just like the .NET call, but they only display on the 'front' of the screen
    /// Do not use for custom, non-error popups.
    /// </summary>
    public static class Prompt
    {
        /// <summary>
        /// Shows a message box owned by a hidden topmost form so it appears above other windows.
        /// </summary>
        public static DialogResult Popup(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return ShowTopMost(text, caption, buttons, icon);
        }

        private static DialogResult ShowTopMost(string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            DialogResult result = DialogResult.None;

            using (Form f = new Form())
            {
                // A 1x1 owner form placed past the edge of the virtual screen stays out of sight.
                f.Size = new System.Drawing.Size(1, 1);
                f.StartPosition = FormStartPosition.Manual;
                System.Drawing.Rectangle rect = SystemInformation.VirtualScreen;
                // X is taken from Bottom and Y from Right; both still land outside the screen
                // area.
                f.Location = new System.Drawing.Point(rect.Bottom + 10, rect.Right + 10);
                f.Show();
                f.Focus();
                f.BringToFront();
                // TopMost is set on the owner so the modal box stays in front along with it.
                f.TopMost = true;
                // Blocks until the user answers; disposing the form afterwards closes the hidden
                // owner.
                result = MessageBox.Show(f, message, title, buttons, icon);
            }
            return result;
        }
    }
}
