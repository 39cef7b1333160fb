/*
 * An on-screen keyboard provider whose every call does nothing; Providers returns it by default
 * when no other keyboard provider is set.
 */
using System.Windows;
using System.Windows.Forms;

namespace Cynerix.MultilabGlobal.Service.General.Providers.Implementation
{
    public class NullOskProvider : IOskProvider
    {
        public void Show()
        {
            // do nothing
        }

        public void Show(Form form)
        {
            // do nothing
        }

        public void Show(Window window)
        {
            // do nothing
        }

        public void Hide()
        {
            // do nothing
        }
    }
}
