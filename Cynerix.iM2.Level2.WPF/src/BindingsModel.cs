using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Cynerix.iM2.Dal;
using Cynerix.iM2.Instrument.Common;
using Cynerix.iM2.Level2.DataLayer.Parsers.FormattedValue;
using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.Entities.Factories;
using Cynerix.iM2.Level2.PhysicalLayer.Protocols;
using Cynerix.iM2.Level2.WPF.Common;

namespace Cynerix.iM2.Level2.WPF
{
    /// <summary>
    /// View model reflecting all input configuration relevant information of the level 1
    /// </summary>
    public class BindingsModel : NotificationObject
    {
        /// <summary>
        /// Physical configurations used by the active configuration, never <c>null</c>
        /// </summary>
        private ObservableCollection<PhysicalConfiguration> physicalConfigurations;

        /// <summary>
        /// Channel configurations used by the active configuration, never <c>null</c>
        /// </summary>
        private ObservableCollection<ChannelConfiguration> channelConfigurations;

        /// <summary>
        /// Telegrams used by the active configuration, never <c>null</c>
        /// </summary>
        private ObservableCollection<Telegram> telegrams;

        /// <summary>
        /// Options for the telegram parser
        /// </summary>
        private ReadOnlyCollection<Type> telegramParserOptions;

        /// <summary>
        /// The formatted value telegram parser used to register new parsers
        /// </summary>
        private FormattedValueTelegramParser formattedValueTelegramParserPrototype;

        /// <summary>
        /// Options for the physical selection
        /// </summary>
        private ReadOnlyCollection<Type> physicalOptions;

        /// <summary>
        /// Instrument operations
        /// </summary>
        private ReadOnlyCollection<InstrumentOperation> instrumentOperations;

        /// <summary>
        /// Options for the register telegram block
        /// </summary>
        private ReadOnlyCollection<Type> registerTelegramBlockOptions;

        /// <summary>
        /// Options for the result block recipe
        /// </summary>
        private ReadOnlyCollection<string> resultBlockOptions;

        /// <summary>
        /// Physical protocols
        /// </summary>
        private ReadOnlyCollection<ProtocolId> physicalProtocols;



        /// <summary>
        /// Disables change tracking for all binding relevant entities
        /// </summary>
        public void DisableChangeTracking()
        {
            // ToList takes a snapshot first, so StopTracking cannot disturb enumeration even if it
            // changes the live collections.
            Telegrams.ToList().ForEach(t => t.StopTracking());
            PhysicalConfigurations.ToList().ForEach(t => t.StopTracking());
            ChannelConfigurations.ToList().ForEach(t => t.StopTracking());
        }

        /// <summary>
        /// Replaces every null collection with an empty one, then makes each unchanged channel
        /// configuration point at the same instances the collections hold. Throws ArgumentException
        /// on the first unchanged channel whose physical configuration or telegram is unset or has
        /// no matching ID.
        /// </summary>
        public void Validate()
        {
            //Fix up empty collections

            if (ChannelConfigurations == null)
            {
                // The reference check further down enumerates this collection, so it must not stay
                // null.
                ChannelConfigurations = new ObservableCollection
                    <ChannelConfiguration>();
            }
            if (PhysicalConfigurations == null)
            {
                // Lookups by ID below would throw on a null collection, so an empty one stands in.
                PhysicalConfigurations = new ObservableCollection
                    <PhysicalConfiguration>();
            }
            if (Telegrams == null)
            {
                // Telegram lookups by ID below need a non-null collection even when no telegrams
                // are configured.
                Telegrams = new ObservableCollection<Telegram>();
            }
            if (FormattedValueTelegramParserPrototype == null)
            {
                // A default parser is created only when none was supplied; a supplied prototype is
                // kept as is.
                FormattedValueTelegramParserPrototype =
                    new FormattedValueTelegramParser();
            }

            // Option lists default to empty rather than null, so bound selectors show no entries
            // instead of failing.
            if (this.PhysicalOptions == null)
            {
                this.PhysicalOptions = 
                    new ReadOnlyCollection<Type>(new List<Type>());
            }


            // Empty by default so a bound selector lists nothing.
            if (RegisterTelegramBlockOptions == null)
            {
                RegisterTelegramBlockOptions =
                    new ReadOnlyCollection<Type>(new List<Type>());
            }
            // Empty by default, like the other option lists.
            if (ResultBlockOptions == null)
            {
                ResultBlockOptions = 
                    new ReadOnlyCollection<string>(new List<string>());
            }
            // Empty by default, like the other option lists.
            if (TelegramParserOptions == null)
            {
                TelegramParserOptions =
                    new ReadOnlyCollection<Type>(new List<Type>());
            }

            // Must be non-null before the Count check below that may prepend
            // InstrumentOperation.Notset.
            if (InstrumentOperations == null)
            {
                InstrumentOperations =
                    new ReadOnlyCollection<InstrumentOperation>(
                    new List<InstrumentOperation>());
            }
            // With nothing supplied, every ProtocolId value is offered, in the order
            // Enum.GetValues returns them.
            if (PhysicalProtocols == null)
            {
                PhysicalProtocols = 
                    new ReadOnlyCollection<ProtocolId>(
                    Enum.GetValues(typeof(ProtocolId))
                    .OfType<ProtocolId>().ToList());
            }

            // New channel telegrams need a factory, so a default one is created when none was set.
            if (TelegramFactory == null)
            {
                TelegramFactory = new TelegramFactory();
            }


            //Instrument operations: if there is more than one option,
            //make sure the empty option is offered as well
            if (InstrumentOperations.Count > 1)
            {
                // Notset (the empty option) goes first so it heads the list. With exactly one operation
                // the list stays as it is, so a new channel can take that operation as its default.
                if (!InstrumentOperations
                    .Any(i => i == InstrumentOperation.Notset))
                {
                    // For example, {OnNewSample, OnNewResult} becomes {Notset, OnNewSample,
                    // OnNewResult}.
                    List<InstrumentOperation> operations =
                        new List<InstrumentOperation>() { 
                            InstrumentOperation.Notset };
                    operations.AddRange(InstrumentOperations);
                    // Assigned through the property so PropertyChanged reaches the views; the
                    // collection itself is read-only.
                    InstrumentOperations =
                        new ReadOnlyCollection<InstrumentOperation>(operations);
                }
            }


            //Fix references of ChannelConfiguration in view to match
            //the references in the collections

            foreach (ChannelConfiguration channelConfiguration in ChannelConfigurations)
            {
                // Only unchanged entries are checked and relinked; added, modified or deleted ones
                // are skipped, so they may still refer to missing items.
                if (channelConfiguration.ChangeTracker.State == ObjectState.Unchanged)
                {
                    if (channelConfiguration.PhysicalConfiguration == null)
                    {
                        throw new ArgumentException("ChannelConfiguration.PhysicalConfiguration must be set");
                    }
                    // Matching is by ID, because the channel may hold a different instance of the
                    // same physical configuration.
                    PhysicalConfiguration physicalConfiguration =
                        PhysicalConfigurations.FirstOrDefault(
                            a => a.ID == channelConfiguration.PhysicalConfiguration.ID);
                    if (physicalConfiguration == null)
                    {
                        throw new ArgumentException("ChannelConfiguration.PhysicalConfiguration must refer to an element of PhysicalConfigurations");
                    }
                    // The instance is replaced so that selection by reference in the view finds it
                    // in PhysicalConfigurations.
                    if (channelConfiguration.PhysicalConfiguration != physicalConfiguration)
                    {
                        channelConfiguration.PhysicalConfiguration = physicalConfiguration;
                    }

                    if (channelConfiguration.Telegram == null)
                    {
                        throw new ArgumentException("ChannelConfiguration.Telegram must be set");
                    }
                    // Matching is by ID, the same way as for the physical configuration above.
                    var telegram =
                        Telegrams.FirstOrDefault(
                            a => a.ID == channelConfiguration.Telegram.ID);
                    if (telegram == null)
                    {
                        throw new ArgumentException("ChannelConfiguration.Telegram must refer to an element of Telegrams");
                    }
                    // The instance is replaced so the view selects the same object that the
                    // Telegrams list contains.
                    if (channelConfiguration.Telegram != telegram)
                    {
                        channelConfiguration.Telegram = telegram;
                    }
                }
            }
        }


        /// <summary>
        /// Gets/sets the physical configurations
        /// </summary>
        public ObservableCollection<PhysicalConfiguration> PhysicalConfigurations
        {
            get { return physicalConfigurations; }
            set { 
                // The collection is not checked for null here; Validate is what replaces null with
                // an empty collection.
                physicalConfigurations = value;
                OnPropertyChanged("PhysicalConfigurations");
            }
        }

        /// <summary>
        /// Gets/sets the channel configuration
        /// </summary>
        public ObservableCollection<ChannelConfiguration> ChannelConfigurations
        {
            get { return channelConfigurations; }
            set
            {
                channelConfigurations = value;
                OnPropertyChanged("ChannelConfigurations");
            }
        }

        /// <summary>
        /// Gets/sets the telegrams
        /// </summary>
        public ObservableCollection<Telegram> Telegrams
        {
            get { return telegrams; }
            set { 
                telegrams = value;
                OnPropertyChanged("Telegrams");
            }
        }

        /// <summary>
        /// Gets/sets the options for the physical selection
        /// </summary>
        public ReadOnlyCollection<Type> PhysicalOptions
        {
            get { return physicalOptions; }
            set
            {
                physicalOptions = value;
                OnPropertyChanged("PhysicalOptions");
            }
        }

        /// <summary>
        /// Gets/Sets the physical protocols
        /// </summary>
        public ReadOnlyCollection<ProtocolId> PhysicalProtocols
        {
            get { return physicalProtocols; }
            set
            {
                physicalProtocols = value;
                OnPropertyChanged("PhysicalProtocols");
            }
        }

        /// <summary>
        /// Gets/sets the options for the register telegram block
        /// </summary>
        public ReadOnlyCollection<Type> RegisterTelegramBlockOptions
        {
            get { return registerTelegramBlockOptions; }
            set {
                registerTelegramBlockOptions = value;
                OnPropertyChanged("RegisterTelegramBlockOptions");
            }
        }

        /// <summary>
        /// Gets/sets the options for the result block recipe
        /// </summary>
        public ReadOnlyCollection<string> ResultBlockOptions
        {
            get { return resultBlockOptions; }
            set {
                resultBlockOptions = value;
                OnPropertyChanged("ResultBlockOptions");
            }
        }

        /// <summary>
        /// Gets/sets the options for the telegram parser
        /// </summary>
        public ReadOnlyCollection<Type> TelegramParserOptions
        {
            get { return telegramParserOptions; }
            set
            {
                telegramParserOptions = value;
                OnPropertyChanged("TelegramParserOptions");
            }
        }

        /// <summary>
        /// Gets/sets the instrument operations
        /// </summary>
        public ReadOnlyCollection<InstrumentOperation> InstrumentOperations
        {
            get { return instrumentOperations; }
            set
            {
                instrumentOperations = value;
                OnPropertyChanged("InstrumentOperations");
            }
        }

        /// <summary>
        /// Gets/sets the formatted value telegram parser instance that
        /// is used to register new parsers
        /// </summary>
        public FormattedValueTelegramParser FormattedValueTelegramParserPrototype
        {
            get { return formattedValueTelegramParserPrototype; }
            set
            {
                formattedValueTelegramParserPrototype = value;
                OnPropertyChanged("FormattedValueTelegramParserPrototype");
            }
        }

        /// <summary>
        /// Gets/sets the telegram factory
        /// </summary>
        public TelegramFactory TelegramFactory { get; set; }
    }
}
