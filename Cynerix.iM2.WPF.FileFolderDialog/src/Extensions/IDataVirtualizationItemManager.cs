namespace Cynerix.iM2.WPF.FileFolderDialog.Extensions {
    using System.Collections.Generic;

    /// <summary>
    /// Two hooks: one receives a batch of items, the other a single item.
    /// </summary>
    public interface IDataVirtualizationItemManager {
        void ExtendItems(IEnumerable<object> items);
        void DeflateItem(object item);
    }
}
