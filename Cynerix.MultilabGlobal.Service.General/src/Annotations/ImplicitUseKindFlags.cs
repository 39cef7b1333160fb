/*
 * Implicit use kinds; Default combines Access, Assign and the fixed-constructor kind into 7,
 * leaving out bit 8.
 */
using System;

namespace Cynerix.MultilabGlobal.Service.General.Annotations
{
    [Flags]
    public enum ImplicitUseKindFlags
    {
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        Access = 1,
        Assign = 2,
        InstantiatedWithFixedConstructorSignature = 4,
        InstantiatedNoFixedConstructorSignature = 8
    }
}
