/*
 * Serializable regional mode: Usa is 0, Europe implicitly 1.
 */
using System;

namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    [Serializable]
    public enum SlacMode
    {
        Usa = 0,
        Europe
    }
}
