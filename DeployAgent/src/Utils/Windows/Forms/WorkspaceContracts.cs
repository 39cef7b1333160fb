using System;
using System.Threading;
using System.Windows.Forms;

namespace DeployAgent.Utils.Windows.Forms
{
    /// <summary>
    /// A part of the screen that is activated and deactivated as its workspace shows or hides it.
    /// </summary>
    public interface ISmartPart
    {
        bool IsActivated { get; }
        event EventHandler ActivationChanged;
        void Activate();
        void Deactivate();
    }

    /// <summary>
    /// A workspace that shows and hides the controls it holds.
    /// </summary>
    public interface IControlVisualizer
    {
        void Show(Control control);
        void Hide(Control control);
    }

    /// <summary>
    /// A part hidden through its own flag rather than through Visible.
    /// </summary>
    public interface ICloackablePart
    {
        bool Cloack { get; set; }
    }

    /// <summary>
    /// Handles an exception raised on a thread; returns true when it was handled.
    /// </summary>
    public interface IErrorHandler
    {
        bool HandleException(Thread thread, object sender, Exception exception, bool isTerminating);
    }
}
