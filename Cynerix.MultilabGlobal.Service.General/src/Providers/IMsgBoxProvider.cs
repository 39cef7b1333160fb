using System.Windows.Forms;

namespace Cynerix.MultilabGlobal.Service.General.Providers
{
    /// <summary>
    /// Shows a message box; which implementation is used is set in app.config (MsgBoxProvider).
    /// </summary>
    public interface IMsgBoxProvider
    {
        DialogResult Show(IWin32Window window, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton);
    }
}
