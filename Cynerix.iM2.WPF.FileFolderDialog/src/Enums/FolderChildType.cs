namespace Cynerix.iM2.WPF.FileFolderDialog.Enums {
    /// <summary>
    /// Declaration order matters: the comparer sorts Folder values ahead of File.
    /// </summary>
    public enum FolderChildType {
        Parent,
        Folder,
        File
    }
}
