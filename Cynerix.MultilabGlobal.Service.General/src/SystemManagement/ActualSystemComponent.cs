/*
 * Base type for the state-bearing counterparts of abstract system components, which form a tree
 * through Childs; each constructor first calls Initialize for defaults and then overrides selected
 * properties.
 */
using System.Collections.Generic;
using Cynerix.MultilabGlobal.Service.General.SystemManagement.ActualComponents;

namespace Cynerix.MultilabGlobal.Service.General.SystemManagement
{
    using System;
    using System.Runtime.Serialization;
    using Cynerix.MultilabGlobal.Service.General.Enums;

    /// <summary>
    /// KnownType lets a data contract serializer recognize these subclasses when they appear typed
    /// as ActualSystemComponent, for example inside Childs.
    /// </summary>
    [Serializable]
    [KnownType(typeof(ActualComponents.System))]
    [KnownType(typeof(ActualComponents.EtherCAT))]
    [KnownType(typeof(ActualComponents.CJC))]
    public abstract class ActualSystemComponent
    {
        protected ActualSystemComponent()
        {
            Initialize();
        }

        protected ActualSystemComponent(AbstractSystemComponent component, string friendlyName)
        {
            Initialize();
            AbstractComponent = component;
            FriendlyName = friendlyName;
        }

        public ActualSystemComponent(AbstractSystemComponent component, SystemComponentState state)
        {
            Initialize();
            AbstractComponent = component;
            State = state;
            // Replaces the type-name default with the abstract component's Type, so a null
            // component throws here.
            FriendlyName = AbstractComponent.Type;
        }
   
        protected void Initialize()
        {
            AbstractComponent = null;
            State = SystemComponentState.Undefined;
            // Every instance starts with an empty, non-null child list.
            Childs = new List<ActualSystemComponent>();
            FriendlyName = GetType().Name;
        }

        public virtual AbstractSystemComponent AbstractComponent { get; set; }
        public List<ActualSystemComponent> Childs { get; set; }
        public SystemComponentState State { get; set; }
        public string FriendlyName { get; set; }
    }
}
