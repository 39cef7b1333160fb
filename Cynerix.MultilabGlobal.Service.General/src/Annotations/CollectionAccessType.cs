/*
 * Flags for collection access; UpdatedContent holds the ModifyExistingContent bit plus bit 4,
 * value 6.
 */
using System;

namespace Cynerix.MultilabGlobal.Service.General.Annotations
{
    [Flags]
    public enum CollectionAccessType
    {
        None = 0,
        Read = 1,
        ModifyExistingContent = 2,
        UpdatedContent = ModifyExistingContent | 4
    }
}
