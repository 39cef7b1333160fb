using System.Windows.Forms;

namespace DeployAgent.View
{
    /// <summary>
    /// A message box that shows in front of every other window, the progress window included.
    /// </summary>
    public static class Prompt
    {
        public static DialogResult Popup(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // The owner is a topmost form out of sight, so the box it owns stays in front too.
            using (var owner = new Form { TopMost = true, ShowInTaskbar = false, StartPosition = FormStartPosition.Manual })
            {
                owner.Location = new System.Drawing.Point(-32000, -32000);
                owner.Size = new System.Drawing.Size(1, 1);
                owner.Show();
                return MessageBox.Show(owner, text, caption, buttons, icon);
            }
        }
    }
}
