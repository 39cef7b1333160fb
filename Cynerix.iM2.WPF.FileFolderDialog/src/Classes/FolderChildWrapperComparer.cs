/*
 * Orders directory listing entries for a non-generic sort, either by entry kind then full path or
 * by last-modified time. Direction is applied through SortResult, except that Parent entries are
 * placed ahead of others without it. Objects that are not FolderChildWrapper instances are treated
 * like null.
 */
namespace Cynerix.iM2.WPF.FileFolderDialog.Classes {
    using System;
    using System.Collections;
    using System.ComponentModel;

    using Cynerix.iM2.WPF.FileFolderDialog.Enums;
    using Cynerix.iM2.WPF.FileFolderDialog.Wrapper;

    public class FolderChildWrapperComparer : IComparer {
        FolderChildWrapperCompareMode _compareMode;
        ListSortDirection _listSortDirection;

        public FolderChildWrapperComparer(FolderChildWrapperCompareMode mode, ListSortDirection? listSortDirection) {
            CompareMode = mode;
            // A null direction defaults to Ascending.
            ListSortDirection = listSortDirection == null ? ListSortDirection.Ascending : listSortDirection == null ? ListSortDirection.Ascending : listSortDirection.Value;
        }

        public FolderChildWrapperCompareMode CompareMode {
            get { return _compareMode; }
            set { _compareMode = value; }
        }

        public ListSortDirection ListSortDirection {
            get { return _listSortDirection; }
            set { _listSortDirection = value; }
        }

        private int SortResult(int compare) {
            // Ascending negates the raw comparison and Descending returns it unchanged; for
            // example a raw result of -1 becomes 1 under Ascending.
            return ListSortDirection == ListSortDirection.Ascending ? -compare : compare;
        }
        public int Compare(object x, object y) {
            int result = 0;

            FolderChildWrapper folderChildWrapperLeft = x as FolderChildWrapper;
            FolderChildWrapper folderChildWrapperRight = y as FolderChildWrapper;

            // Two nulls compare equal; a single null is compared as the smaller side, with the
            // result then passed through the direction.
            if ((folderChildWrapperLeft == null) && (folderChildWrapperRight == null)) {
                result = 0;
            }
            else if (folderChildWrapperLeft == null) {
                result = SortResult(-1);
            }
            else if (folderChildWrapperRight == null) {
                result = SortResult(1);
            }
            else {
                switch (CompareMode) {
                    case FolderChildWrapperCompareMode.ChildEntry:
                        // Parent rows stay at the top in both directions because these three
                        // results bypass SortResult.
                        if ((folderChildWrapperLeft.FolderChildType == FolderChildType.Parent) && (folderChildWrapperRight.FolderChildType == FolderChildType.Parent)) {
                            result = 0;
                        }
                        else if (folderChildWrapperLeft.FolderChildType == FolderChildType.Parent) {
                            result = -1;
                        }
                        else if (folderChildWrapperRight.FolderChildType == FolderChildType.Parent) {
                            result = 1;
                        }
                        else {
                            // Falls back on the enum declaration order, where Folder comes before
                            // File, then on an ordinal-free string comparison of full paths for
                            // entries of the same kind.
                            result = folderChildWrapperLeft.FolderChildType.CompareTo(folderChildWrapperRight.FolderChildType);
                            if (result == 0) {
                                result = folderChildWrapperLeft.FolderChildFullPath.CompareTo(folderChildWrapperRight.FolderChildFullPath);
                            }

                            result = SortResult(result);
                        }
                        break;
                    case FolderChildWrapperCompareMode.Datetime:
                        // Uses the modification value's own CompareTo, with no tie-break on path,
                        // so equal times compare as 0.
                        result = SortResult(folderChildWrapperLeft.FolderChildDateLastModified.CompareTo(folderChildWrapperRight.FolderChildDateLastModified));
                        break;
                    default:
                        // Any other mode leaves every pair equal, so the sort imposes no order.
                        result = 0;
                        break;
                }
            }

            return result;
        }
    }
}
