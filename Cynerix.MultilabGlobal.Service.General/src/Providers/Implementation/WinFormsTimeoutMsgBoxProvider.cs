/*
 * Message box provider that forwards all arguments unchanged to TimeoutMessageBox and returns its
 * DialogResult, so it can be selected through the MsgBoxProvider app setting.
 */
using System.Windows.Forms;

namespace Cynerix.MultilabGlobal.Service.General.Providers.Implementation
{
    public class WinFormsTimeoutMsgBoxProvider : IMsgBoxProvider
    {
        public DialogResult Show(IWin32Window window, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return TimeoutMessageBox.Show(window, text, caption, buttons, icon, defaultButton);
        }
    }
}
