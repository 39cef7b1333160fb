/*
 * Burnout setting: disabled is 0, enabled positive 1, enabled negative 2.
 */
using System;

namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    [Serializable]
    public enum Burnout
    {
        BO_Enabled_Positive = 1,
        BO_Enabled_Negative = 2,
        BO_Disabled = 0  
    }
}
