/*
 * On-screen keyboard provider backed by WinOsk: each Show overload calls WinOsk.Show. The Form and
 * WPF Window overloads then refocus the given window and make it topmost, and Hide calls
 * WinOsk.Hide.
 */
using System.Windows;
using System.Windows.Forms;
using Cynerix.MultilabGlobal.Service.General.Providers;
using Cynerix.MultilabGlobal.Service.General.Utils;

namespace Cynerix.MultilabGlobal.Service.General.Providers.Implementation
{
    public class WinOskProvider : IOskProvider
    {
        public void Show()
        {
            WinOsk.Show();
        }

        public void Show(Form form)
        {
            WinOsk.Show();

            // A null form is allowed; the keyboard is still shown, and only the focus and topmost
            // steps are skipped.
            if (form != null)
            {
                form.Focus();
                form.TopMost = true;
            }
        }

        public void Show(Window window)
        {
            WinOsk.Show();

            if (window != null)
            {
                window.Focus();
                window.Topmost = true;
            }            
        }

        public void Hide()
        {
            WinOsk.Hide();
        }
    }
}
