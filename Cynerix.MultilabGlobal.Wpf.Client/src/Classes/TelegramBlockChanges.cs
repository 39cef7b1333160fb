using System.Runtime.CompilerServices;
using Cynerix.MultilabGlobal.Telegrams;

namespace Cynerix.MultilabGlobal.Wpf.Client.Classes
{
    /// <summary>
    /// The telegram composer's "edited" flag per block. 036's blocks do not track changes, so the
    /// client keeps the flag beside them (weakly: a dropped block drops its flag).
    /// </summary>
    public static class TelegramBlockChanges
    {
        private static readonly ConditionalWeakTable<TelegramBlockBase, object> Changed = new ConditionalWeakTable<TelegramBlockBase, object>();

        public static bool HasChanges(this TelegramBlockBase block)
        {
            object unused;
            return block != null && Changed.TryGetValue(block, out unused);
        }

        public static void SetHasChanges(this TelegramBlockBase block, bool hasChanges)
        {
            if (block == null) return;
            Changed.Remove(block);
            if (hasChanges)
                Changed.Add(block, null);
        }
    }
}
