/*
 * Binds the generic mementos to ChannelConfiguration. It provides an entity memento with
 * EntityMemento's default behaviour, a collection memento for any default-constructible collection
 * that keeps per-item ChannelConfigurationMementos in a List, and a variant fixed to
 * ObservableCollection.
 */
using System.Collections.Generic;
using Cynerix.iM2.Dal;
using Cynerix.iM2.Level2.Entities;

namespace Cynerix.iM2.Level2.WPF.Common.Memento.Specialized
{

    /// <summary>
    /// IsChildState is not overridden, so only the entity's own [DataMember] properties are
    /// snapshotted.
    /// </summary>
    public class ChannelConfigurationMemento : EntityMemento<ChannelConfiguration>
    {
        public ChannelConfigurationMemento(ChannelConfiguration itemToTrack) :
            base(itemToTrack)
        {

        }
    }

    public class ChannelConfigurationCollectionMemento<TCollection> : CollectionMemento<ChannelConfiguration, TCollection, ChannelConfigurationMemento, List<ChannelConfigurationMemento>>
        where TCollection : ICollection<ChannelConfiguration>, new()
    {
        public ChannelConfigurationCollectionMemento(TCollection collection)
            : base(collection)
        {
        }
    } 

    public class ChannelConfigurationCollectionMemento : ChannelConfigurationCollectionMemento<System.Collections.ObjectModel.ObservableCollection<Entities.ChannelConfiguration>>
    {
        public ChannelConfigurationCollectionMemento(System.Collections.ObjectModel.ObservableCollection<Entities.ChannelConfiguration> collection)
            : base(collection)
        {

        }
    }
   
}
