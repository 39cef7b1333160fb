namespace Cynerix.iM2.WPF.FileFolderDialog.Classes {
    using System.IO;
    using System.Linq;

    using Cynerix.iM2.WPF.FileFolderDialog.Utils;
    using Cynerix.iM2.WPF.FileFolderDialog.Wrapper;

    using System;

    public static class Filters {
        /// <summary>
        /// Erzeugt einen Filter, der versteckte Einträge filtert.
        /// </summary>
        public static Predicate<FolderChildWrapper> DenyHiddenFolderEntriesFilter() {
            // Entries that exist as neither a folder nor a file pass.
            return delegate(FolderChildWrapper entry) {
                if (Directory.Exists(entry.FolderChildFullPath) && ((new DirectoryInfo(entry.FolderChildFullPath).Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)) {
                    return false;
                }

                if (File.Exists(entry.FolderChildFullPath) && ((new FileInfo(entry.FolderChildFullPath).Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)) {
                    return false;
                }

                return true;
            };
        }

        /// <summary>
        /// Erzeugt einen Filter, der Spezialordner filtert.
        /// </summary>
        public static Predicate<FolderChildWrapper> DenySpecialFoldersFilter(params Environment.SpecialFolder[] specialFolders) {
            return delegate(FolderChildWrapper entry) {
                // Paths must match exactly as strings, so casing or a trailing separator prevents
                // a match. A null array denies nothing.
                return !((specialFolders != null) && (specialFolders.ToList().Where(specialFolder => (Environment.GetFolderPath(specialFolder) == entry.FolderChildFullPath)).Count() > 0));
            };
        }

        /// <summary>
        /// Erzeugt einen Filter, der Nicht-Ordner in einem bestimmten Format filtert.
        /// </summary>
        public static Predicate<FolderChildWrapper> FormatFileFilter(bool allow, params string[] formats) {
            return delegate(FolderChildWrapper entry) {
                // Folders always pass. With allow true, a file passes only if some pattern
                // matches; with allow false, only if none matches. A null array rejects every
                // file.
                return (Directory.Exists(entry.FolderChildFullPath) || ((formats != null) && ((formats.ToList().Where(format => entry.FolderChildFullPath.WildcardMatch(format, false)).Count() > 0) == allow)));
            };
        }

        /// <summary>
        /// Erzeugt einen Filter, der Ordner in einem bestimmten Fomat filtert.
        /// </summary>
        public static Predicate<FolderChildWrapper> FormatFolderFilter(bool allow, params string[] formats) {
            return delegate(FolderChildWrapper entry) {
                // Same rule as FormatFileFilter with the roles swapped, so files always pass here.
                return (File.Exists(entry.FolderChildFullPath) || ((formats != null) && ((formats.ToList().Where(format => entry.FolderChildFullPath.WildcardMatch(format, false)).Count() > 0) == allow)));
            };
        }
    }
}
