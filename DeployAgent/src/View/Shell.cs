using System.Drawing;
using System.Windows.Forms;

namespace DeployAgent.View
{
    /// <summary>
    /// The main window; Program sets its title, fills it with the package progress and closes it
    /// when the package is done.
    /// </summary>
    public class Shell : Form
    {
        public Shell()
        {
            ClientSize = new Size(520, 140);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            // The window closes itself when the package ends; it cannot be closed halfway.
            ControlBox = false;
        }
    }
}
