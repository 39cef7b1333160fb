namespace Cynerix.iM2.WPF.FileFolderDialog.Enums {
    /// <summary>
    /// Chooses between kind-and-path ordering and modification-time ordering.
    /// </summary>
    public enum FolderChildWrapperCompareMode {
        ChildEntry,
        Datetime
    }
}
