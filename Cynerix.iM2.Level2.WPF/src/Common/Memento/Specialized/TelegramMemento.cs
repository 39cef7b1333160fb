/*
 * Specializes the entity and collection mementos for Telegram. The collection form works over any
 * default-constructible collection of telegrams, keeping one TelegramMemento per item in a List.
 * The non-generic class fixes that collection to ObservableCollection.
 */
using System.Collections.Generic;
using Cynerix.iM2.Dal;
using Cynerix.iM2.Level2.Entities;

namespace Cynerix.iM2.Level2.WPF.Common.Memento.Specialized
{

    /// <summary>
    /// Snapshots only the telegram's own [DataMember] properties.
    /// </summary>
    public class TelegramMemento : EntityMemento<Telegram>
    {
        public TelegramMemento(Telegram itemToTrack) :
            base(itemToTrack)
        {

        }
    }

    public class TelegramCollectionMemento<TCollection> : CollectionMemento<Telegram, TCollection, TelegramMemento, List<TelegramMemento>>
        where TCollection : ICollection<Telegram>, new()
    {
        public TelegramCollectionMemento(TCollection collection)
            : base(collection)
        {
        }
    } 

    public class TelegramCollectionMemento : TelegramCollectionMemento<System.Collections.ObjectModel.ObservableCollection<Entities.Telegram>>
    {
        public TelegramCollectionMemento(System.Collections.ObjectModel.ObservableCollection<Entities.Telegram> collection)
            : base(collection)
        {

        }
    }
   
}
