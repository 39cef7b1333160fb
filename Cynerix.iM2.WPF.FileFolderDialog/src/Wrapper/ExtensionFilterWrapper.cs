namespace Cynerix.iM2.WPF.FileFolderDialog.Wrapper {
    /// <summary>
    /// One entry of the file type list: the extension without its dot ("csv", "*" for all files)
    /// and the text shown for it.
    /// </summary>
    public class ExtensionFilterWrapper {
        public ExtensionFilterWrapper(string extension, string description) {
            Extension = extension;
            Description = description;
        }

        public string Extension { get; private set; }

        public string Description { get; private set; }
    }
}
