using System.Drawing;
using System.Windows.Forms;

namespace DeployAgent.View
{
    /// <summary>
    /// Shown while the agent copies itself to the primary drive; the copying thread disposes it.
    /// </summary>
    public class Splash : Form
    {
        public Splash()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(420, 90);
            ShowInTaskbar = false;
            Controls.Add(new Label
            {
                Text = "Deploy Agent" + System.Environment.NewLine + "Copying the deploy agent to the primary drive ..",
                TextAlign = ContentAlignment.MiddleCenter,
                Dock = DockStyle.Fill,
                BorderStyle = BorderStyle.FixedSingle,
            });
        }
    }
}
