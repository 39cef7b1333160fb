using System;

namespace Cynerix.iM2.Dal
{
    /// <summary>The state of a self-tracking entity.</summary>
    [Flags]
    public enum ObjectState
    {
        Unchanged = 0x1,
        Added = 0x2,
        Modified = 0x4,
        Deleted = 0x8
    }
}
