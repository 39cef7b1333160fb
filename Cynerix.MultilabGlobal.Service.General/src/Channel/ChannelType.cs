/*
 * Serializable channel kinds; Undefined is zero, the default value of the enum.
 */
using System;

namespace Cynerix.MultilabGlobal.Service.General.Channel
{
    [Serializable]
    public enum ChannelType
    {
        Undefined = 0,
        Tmp = 1,
        Emf = 2,
        Ddl = 3,
        LancePosition = 4,
        Emf50Hz = 5,
    }
}
