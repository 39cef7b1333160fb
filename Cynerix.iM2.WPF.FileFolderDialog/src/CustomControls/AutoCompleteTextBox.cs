namespace Cynerix.iM2.WPF.FileFolderDialog.CustomControls {
    using System.Windows.Controls;

    /// <summary>
    /// The folder box the window's AutoCompleteTextBoxCurrentFolder_PreviewKeyDown handler is written for.
    /// </summary>
    public class AutoCompleteTextBox : TextBox {
    }
}
