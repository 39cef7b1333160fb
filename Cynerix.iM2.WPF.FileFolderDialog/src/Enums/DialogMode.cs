/*
 * Selects which of three operations the dialog performs.
 */
namespace Cynerix.iM2.WPF.FileFolderDialog.Enums {
    public enum DialogMode {
        OpenFile,
        OpenFolder,
        SaveFile
    }
}
