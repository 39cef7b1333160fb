/*
 * An observable collection that also implements the data-virtualization hooks, leaving both as
 * empty virtual methods that subclasses may override.
 */
namespace Cynerix.iM2.WPF.FileFolderDialog.Classes {
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using Cynerix.iM2.WPF.FileFolderDialog.Extensions;

    public class VirtualizedCollection<T> : ObservableCollection<T>, IDataVirtualizationItemManager {
        #region Constructor

        public VirtualizedCollection()
            : base() {
        }

        public VirtualizedCollection(List<T> list)
            : base(list) {
        }

        public VirtualizedCollection(IEnumerable<T> sequence)
            : base(sequence) {
        }

        #endregion

        #region IDataVirtualizationItemManager Members

        /// <summary>
        /// Does nothing here; overrides decide what happens to the given batch.
        /// </summary>
        public virtual void ExtendItems(IEnumerable<object> items) {
        }

        public virtual void DeflateItem(object item) {
        }

        #endregion
    }
}
