using Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Interface
{
    /// <summary>
    /// A page asked by the main window before it is left; setting Cancel keeps the user on it.
    /// </summary>
    public interface INavigating
    {
        void Navigating(CancelNavigationEventArgs e);
    }
}
