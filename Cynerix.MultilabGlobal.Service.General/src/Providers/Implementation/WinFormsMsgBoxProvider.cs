/*
 * Message box provider that passes every argument straight to the standard WinForms MessageBox and
 * returns its result; Providers uses it as the default.
 */
using System.Windows.Forms;

namespace Cynerix.MultilabGlobal.Service.General.Providers.Implementation
{
    public class WinFormsMsgBoxProvider : IMsgBoxProvider
    {
        public DialogResult Show(IWin32Window window, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return MessageBox.Show(window, text, caption, buttons, icon, defaultButton);
        }
    }
}
