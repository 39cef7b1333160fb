namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
    /// <summary>
    /// Item types of the TwinCAT System Manager tree (ITcSmTreeItem.ItemType).
    /// </summary>
    internal static class TwinCatConstants
    {
        public const int TREE_ITEM_TYPE_DEVICE = 2;
    }
}
