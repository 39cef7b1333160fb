using System.Windows.Forms;

namespace Cynerix.MultilabGlobal.Service.General.Dialogs
{
    /// <summary>
    /// Tells the user that the client lost, or could not get, its connection to the service.
    /// </summary>
    public class DisconnectedDialog
    {
        public enum OfflineReasons
        {
            Connection
        }

        public OfflineReasons Reason { get; set; }

        public bool? ShowDialog()
        {
            return DialogResult.OK == Prompt.Popup("The connection to the service could not be established. (" + Reason + ")",
                                "Disconnected", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
