namespace Cynerix.iM2.WPF.FileFolderDialog.Wrapper {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using Cynerix.iM2.WPF.FileFolderDialog.Classes;
    using Cynerix.iM2.WPF.FileFolderDialog.Enums;
    using Cynerix.iM2.WPF.FileFolderDialog.Utils;

    /// <summary>
    /// One row of the folder/file grid. The path is kept full and without a trailing separator
    /// (roots keep theirs). A Parent ("..") entry carries the path of the folder it is listed in,
    /// so opening it lists the folder above and reselects the one the user came from.
    /// </summary>
    public class FolderChildWrapper {
        public FolderChildWrapper(string path)
            : this(path, null) {
        }

        private FolderChildWrapper(string path, FolderChildType? type) {
            string fullPath = Path.GetFullPath(path);
            string root = Path.GetPathRoot(fullPath);
            if (fullPath.Length > root.Length) {
                fullPath = fullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            }
            FolderChildFullPath = fullPath;
            // A path that is not an existing folder is taken as a file (e.g. a new name typed to save).
            FolderChildType = type ?? (Directory.Exists(fullPath) ? FolderChildType.Folder : FolderChildType.File);
            FolderChildDateLastModified = FolderChildType == FolderChildType.File ? File.GetLastWriteTime(fullPath) : Directory.GetLastWriteTime(fullPath);
        }

        public string FolderChildFullPath { get; private set; }

        public FolderChildType FolderChildType { get; private set; }

        public DateTime FolderChildDateLastModified { get; private set; }

        public DateTime LastWriteTime {
            get { return FolderChildDateLastModified; }
        }

        public string DisplayPath {
            get {
                if (FolderChildType == FolderChildType.Parent) {
                    return "..";
                }
                string name = Path.GetFileName(FolderChildFullPath);
                return string.IsNullOrEmpty(name) ? FolderChildFullPath : name;
            }
        }

        /// <summary>
        /// Lists the sub-folders and the files with the filter's extension ("*" or none: all files)
        /// that pass the entry filter, after a ".." entry unless this is a root.
        /// </summary>
        public VirtualizedCollection<FolderChildWrapper> LoadChildEntries(Predicate<FolderChildWrapper> entryFilter, ExtensionFilterWrapper extensionFilter) {
            List<FolderChildWrapper> entries = new List<FolderChildWrapper>();
            if (Directory.GetParent(FolderChildFullPath) != null) {
                entries.Add(new FolderChildWrapper(FolderChildFullPath, FolderChildType.Parent));
            }

            string extension = extensionFilter == null ? null : extensionFilter.Extension;
            try {
                IEnumerable<FolderChildWrapper> children = Directory.GetDirectories(FolderChildFullPath)
                    .Concat(Directory.GetFiles(FolderChildFullPath).Where(file => string.IsNullOrEmpty(extension) || extension == "*" || file.WildcardMatch("*." + extension, false)))
                    .Select(child => new FolderChildWrapper(child));
                entries.AddRange(entryFilter == null ? children : children.Where(child => entryFilter(child)));
            }
            catch (UnauthorizedAccessException) {
                // A folder the user may not read shows only its ".." entry.
            }

            return new VirtualizedCollection<FolderChildWrapper>(entries);
        }
    }
}
