/*
 * Models system components as a tree of abstract descriptions, each with a Childs list and a Type
 * name taken from its runtime class, plus actual components that wrap an abstract one through the
 * ActualSystemComponent base constructor. The extension method recovers the strongly typed
 * abstract component from any provider that is also an ActualSystemComponent. The actual EtherCAT
 * component derives its State from its list of EtherCAT state flags at the moment that list is
 * assigned. The KnownType attributes let data contract serialization resolve the three abstract
 * subclasses when they appear as AbstractSystemComponent.
 */
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.SystemManagement.AbstractComponents;
using Cynerix.MultilabGlobal.Service.General.SystemManagement.ActualComponents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Cynerix.MultilabGlobal.Service.General.SystemManagement
{
    public static class ISystemComponentProviderExtension
    {
        /// <summary>
        /// Casts the provider to ActualSystemComponent and throws ArgumentException when that
        /// fails, which includes a null provider because the as operator yields null. Its
        /// AbstractComponent then gets an explicit cast, so a component of another type throws
        /// InvalidCastException, while a null one is returned as null.
        /// </summary>
        public static TypeSystemComponent StronglyTypedAbstractComponent<TypeSystemComponent>(this ISystemComponentProvider<TypeSystemComponent> iSystemComponentProvider) where TypeSystemComponent : AbstractSystemComponent
        {
            var actualSystemComponent = iSystemComponentProvider as ActualSystemComponent;

            if (actualSystemComponent == null)
            {
                throw new ArgumentException("iSystemComponentProvider must be derived from ActualSystemComponent.");
            }

            return (TypeSystemComponent)actualSystemComponent.AbstractComponent;
        }
    }

    [Serializable]
    [KnownType(typeof(AbstractComponents.System))]
    [KnownType(typeof(AbstractComponents.CJC))]
    [KnownType(typeof(AbstractComponents.EtherCAT))]
    public abstract class AbstractSystemComponent
    {
        //System Component Hierachy Node
        public AbstractSystemComponent()
        {
            //Default
            Childs = new List<AbstractSystemComponent>();
        }

        /// <summary>
        /// Returns the bare runtime class name without its namespace, so an AbstractComponents.CJC
        /// instance reports "CJC". Subclasses can override it.
        /// </summary>
        public virtual string Type
        {
            get
            {
                return this.GetType().Name;
            }
        }

        /// <summary>
        /// The constructor starts this as an empty list, but it has a public setter and can be
        /// replaced, including with null.
        /// </summary>
        public List<AbstractSystemComponent> Childs { get; set; }
    }
}

namespace Cynerix.MultilabGlobal.Service.General.SystemManagement.AbstractComponents
{
    [Serializable]
    public class System : AbstractSystemComponent
    {
        public System()
            : base()
        {

        }
    }

    [Serializable]
    public class CJC : AbstractSystemComponent
    {
        public Places Place;

        /// <summary>
        /// This constructor still implicitly runs the base constructor, so Childs is initialized
        /// here too.
        /// </summary>
        public CJC(Places place)
        {
            Place = place;
        }
    }

    [Serializable]
    public class EtherCAT : AbstractSystemComponent
    {
        /// <summary>
        /// No constructor shown sets this field, so it stays 0 until assigned.
        /// </summary>
        public int HotConnectID;

        public EtherCAT()
            : base()
        {

        }
    }
}

namespace Cynerix.MultilabGlobal.Service.General.SystemManagement.ActualComponents
{
    [Serializable]
    public class CJC : ActualSystemComponent, ISystemComponentProvider<AbstractComponents.CJC>
    {
        public CJC(Places place, SystemComponentState state)
            : base(new AbstractComponents.CJC(place), state)
        {

        }
    }

    [Serializable]
    public class EtherCAT : ActualSystemComponent, ISystemComponentProvider<AbstractComponents.EtherCAT>
    {
        #region private_members
        private List<EtherCATComponentStateType> _etherCATState;
        #endregion private_members

        #region constructor
        public EtherCAT(AbstractComponents.EtherCAT component, string friendlyName, string deviceName, List<EtherCATComponentStateType> eState)
            : base(component, friendlyName)
        {
            // This assigns through the property rather than the field so that State is derived
            // here, replacing whatever the base constructor set.
            EtherCATState = eState;
            DeviceName = deviceName;
        }
        #endregion constructor

        public string DeviceName
        {
            get;set;
        }

        public List<EtherCATComponentStateType> EtherCATState
        {
            get
            {
                return _etherCATState;
            }
            // State is computed only when the list is assigned. Adding to or removing from the
            // same list later leaves State unchanged. An empty list gives FaultyState, and a null
            // list throws at Contains.
            set
            {
                _etherCATState = value;

                if (_etherCATState.Contains(EtherCATComponentStateType.SLAVE_OP_STATE))
                {
                    this.State = SystemComponentState.Operational;
                }
                else
                {
                    this.State = SystemComponentState.FaultyState;
                }
            }
        }
    }
}
