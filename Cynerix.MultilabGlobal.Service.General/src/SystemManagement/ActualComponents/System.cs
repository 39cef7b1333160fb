/*
 * Concrete top-level component of the actual system tree, built from an abstract System
 * description and a state through the base constructor.
 */
namespace Cynerix.MultilabGlobal.Service.General.SystemManagement.ActualComponents
{
    using global::System;
    using Enums;
    using AbstractComponents;

    [Serializable]
    public class System: ActualSystemComponent, ISystemComponentProvider<AbstractComponents.System>
    {
        public System(AbstractComponents.System component, SystemComponentState state)
            : base(component, state)
        {
        }
    }
}
