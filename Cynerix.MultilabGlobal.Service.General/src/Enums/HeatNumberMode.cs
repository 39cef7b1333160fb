/*
 * How the heat number is set: manual 0, automatic 1.
 */
using System;

namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    [Serializable]
    public enum HeatNumberMode
    {
        Manual = 0,
        Automatic = 1
    }
}
