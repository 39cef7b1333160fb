/*
 * Decimal separator choice: dot is 0, the default, comma is 1.
 */
using System;

namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    [Serializable]
    public enum DecimalSeparator
    {
        Dot = 0,
        Comma = 1
    }
}
