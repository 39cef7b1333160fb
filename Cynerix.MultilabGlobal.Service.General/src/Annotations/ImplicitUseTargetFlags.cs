/*
 * Implicit use targets; WithMembers joins Itself and Members, value 3.
 */
using System;

namespace Cynerix.MultilabGlobal.Service.General.Annotations
{
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = Itself,
        Itself = 1,
        Members = 2,
        WithMembers = Itself | Members
    }
}
