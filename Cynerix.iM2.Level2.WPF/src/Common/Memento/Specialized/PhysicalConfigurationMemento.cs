/*
 * Specializes the mementos for PhysicalConfiguration. Each item memento copies the entity's
 * [DataMember] properties. The collection memento tracks membership of any default-constructible
 * collection and keeps its item mementos in a List. The last class fixes the collection to
 * ObservableCollection for direct use.
 */
using System.Collections.Generic;
using Cynerix.iM2.Dal;
using Cynerix.iM2.Level2.Entities;

namespace Cynerix.iM2.Level2.WPF.Common.Memento.Specialized
{

    /// <summary>
    /// No child state is declared, so the base CreateMemento is never reached.
    /// </summary>
    public class PhysicalConfigurationMemento : EntityMemento<PhysicalConfiguration>
    {
        public PhysicalConfigurationMemento(PhysicalConfiguration itemToTrack) :
            base(itemToTrack)
        {

        }
    }

    public class PhysicalConfigurationCollectionMemento<TCollection> : CollectionMemento<PhysicalConfiguration, TCollection, PhysicalConfigurationMemento, List<PhysicalConfigurationMemento>>
        where TCollection : ICollection<PhysicalConfiguration>, new()
    {
        public PhysicalConfigurationCollectionMemento(TCollection collection)
            : base(collection)
        {
        }
    } 

    public class PhysicalConfigurationCollectionMemento : PhysicalConfigurationCollectionMemento<System.Collections.ObjectModel.ObservableCollection<Entities.PhysicalConfiguration>>
    {
        public PhysicalConfigurationCollectionMemento(System.Collections.ObjectModel.ObservableCollection<Entities.PhysicalConfiguration> collection)
            : base(collection)
        {

        }
    }
   
}
