/*
 * Wireless place states; Offline is 0 and so the default, though declared second.
 */
using System;

namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    [Serializable]
    public enum WirelessPlaceState
    {
        Online = 1,
        Offline = 0,
        AssociatingMode = 2,
        NoWirelessModule = 3
    }
}
