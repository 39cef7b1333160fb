using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.WPF.Common;
using Cynerix.iM2.Level2.WPF.Common.Memento.Specialized;

namespace Cynerix.iM2.Level2.WPF.Views
{
    /// <summary>
    /// View model for binding editing
    /// </summary>
    public class BindingDetailsViewModel : ViewModelBase
    {
        /// <summary>
        /// Parent view model
        /// </summary>
        private BindingsListViewModel parentViewModel;

        /// <summary>
        /// Channel configuration being edited
        /// </summary>
        private ChannelConfiguration binding;

        /// <summary>
        /// Telegrams for select of register telegram
        /// </summary>
        private ReadOnlyCollection<Telegram> telegrams;

        /// <summary>
        /// Physical configurations for select of physical block
        /// </summary>
        private ReadOnlyCollection<PhysicalConfiguration> physicalConfigurations;

        /// <summary>
        /// Memento of configuration
        /// </summary>
        private ChannelConfigurationMemento bindingMemento;


        /// <summary>
        /// Constructor for insert view and model of a new channel configuration
        /// </summary>
        public BindingDetailsViewModel(
            BindingsListViewModel parentViewModel)
            : this(parentViewModel, CreateNew(parentViewModel), ObjectAccessLevel.Add)
        {
        }

        /// <summary>
        /// Constructor for initalizing the view model with an existing channel configurations
        /// </summary>
        public BindingDetailsViewModel(
            BindingsListViewModel parentViewModel,
            ChannelConfiguration binding,
            ObjectAccessLevel accessLevel)
        {
            // The lists are snapshots taken at construction and leave out deleted items; entities
            // added to the model later will not appear in them.
            this.parentViewModel = parentViewModel;
            this.telegrams = new ReadOnlyCollection<Telegram>(
                parentViewModel.Model.Telegrams
                .Where(t => !(t.ChangeTracker.State == Cynerix.iM2.Dal.ObjectState.Deleted))
                .ToList());
            this.physicalConfigurations = new ReadOnlyCollection<PhysicalConfiguration>(
                parentViewModel.Model.PhysicalConfigurations
                .Where(t => !(t.ChangeTracker.State == Cynerix.iM2.Dal.ObjectState.Deleted))
                .ToList());
            // Set before BeginEdit so that OnBeginEdit takes the memento of this exact binding.
            this.Binding = binding;
            this.AccessLevel = accessLevel;
            this.BeginEdit();
        }



        /// <summary>
        /// Creates a new channel configuration with some sensible default values
        /// and register propertychange callback
        /// </summary>
        private static ChannelConfiguration CreateNew(BindingsListViewModel parentViewModel)
        {
            // Each default is filled in only when exactly one choice exists; with none or several,
            // the user has to pick.
            ChannelConfiguration channelConfiguration = new ChannelConfiguration();

            // In BindingsModel.Validate, Notset is added only when there are two or more operations,
            // so a single operation stays the only choice here.
            if (parentViewModel.Model.InstrumentOperations.Count == 1)
            {
                channelConfiguration.WhenToSendOutTelegram = parentViewModel.Model.InstrumentOperations[0];
            }
            if (parentViewModel.Model.PhysicalConfigurations.Count == 1)
            {
                channelConfiguration.PhysicalConfiguration = parentViewModel.Model.PhysicalConfigurations[0];
            }
            if (parentViewModel.Model.Telegrams.Count == 1)
            {
                channelConfiguration.Telegram = parentViewModel.Model.Telegrams[0];
            }

            // This handler is attached only to new configurations, so only on insert does changing
            // the physical selection reset the send timing.
            if (channelConfiguration != null)
            {
                ((INotifyPropertyChanged)channelConfiguration).PropertyChanged += OnChannelConfigurationChanged;
            }
            return channelConfiguration;
        }

        /// <summary>
        /// Starts edit of binding for edit scenario (memento taken of binding)
        /// </summary>
        protected override void OnBeginEdit()
        {
            // Only Edit takes a memento. With Add, cancel has nothing to roll back, because the
            // new object is not in the data source.
            if (this.AccessLevel == Common.ObjectAccessLevel.Edit)
            {
                bindingMemento = new
                    ChannelConfigurationMemento(binding);
            }
        }

        /// <summary>
        /// Cancels edit of binding for edit scenario (rollback of binding with memento)
        /// </summary>
        protected override void OnCancelEdit()
        {
            // Restores the values taken at BeginEdit before the memento is disposed; this order
            // matters, because after disposal there is nothing left to restore.
            if (bindingMemento != null)
            {
                bindingMemento.RollbackChanges();
            }
            DisposeMemento();
        }

        /// <summary>
        /// Ends edit of binding (changes have been commited somewhere else)
        /// </summary>
        protected override void OnEndEdit()
        {
            DisposeMemento();
        }

        /// <summary>
        /// Disposes memento
        /// </summary>
        private void DisposeMemento()
        {
            if (bindingMemento != null)
            {
                bindingMemento.Dispose();
                bindingMemento = null;
            }
            // HasChanges is cleared on cancel, end and dispose alike.
            this.HasChanges = false;
        }

        /// <summary>
        /// Disposes resources
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeMemento();

                //release managed resources
                telegrams = null;
                // The snapshot lists are released; later reads of Telegrams or
                // PhysicalConfigurations return null.
                physicalConfigurations = null;
            }
            base.Dispose(disposing);
        }



        /// <summary>
        /// Gets/sets the current binding
        /// </summary>
        public ChannelConfiguration Binding
        {
            get { return this.binding; }
            set
            {
                this.binding = value;
                OnPropertyChanged("Binding");
            }
        }

        /// <summary>
        /// Gets a reference to the parent bindings model
        /// </summary>
        public BindingsListViewModel ParentViewModel { get { return this.parentViewModel; } }

        /// <summary>
        /// Gets a reference to the model
        /// </summary>
        public BindingsModel Model { get { return this.parentViewModel.Model; } }

        /// <summary>
        /// Gets a reference to the data source
        /// </summary>
        public ObservableCollection<ChannelConfiguration> DataSource { get { return this.parentViewModel.DataSource; } }

        /// <summary>
        /// Gets a reference to the telegrams
        /// </summary>
        public ReadOnlyCollection<Telegram> Telegrams { get { return this.telegrams; } }

        /// <summary>
        /// Gets a reference to the physical configurations
        /// </summary>
        public ReadOnlyCollection<PhysicalConfiguration> PhysicalConfigurations
        {
            get { return this.physicalConfigurations; }
        }


        /// <summary>
        /// Changes option selection as a reaction on the physical selection.
        /// </summary>
        private static void OnChannelConfigurationChanged(
            object sender, PropertyChangedEventArgs e)
        {
            if (sender is ChannelConfiguration)
            {
                ChannelConfiguration channelConfiguration =
                    (ChannelConfiguration)sender;

                // Runs only after the PhysicalConfiguration setter raises PropertyChanged. A later
                // user choice can still override the timing set here.
                if (e.PropertyName == "PhysicalConfiguration")
                {
                    PhysicalConfiguration physicalConfiguration =
                        channelConfiguration.PhysicalConfiguration;

                    // Any other physical configuration type, and null, leaves
                    // WhenToSendOutTelegram unchanged.
                    if(
                        physicalConfiguration is HmsProfibusConfiguration
                     || physicalConfiguration is HmsEtherNetIpConfiguration)
                    {
                        //Network protocols support online telegram sent only
                        channelConfiguration.WhenToSendOutTelegram
                                = Instrument.Common.InstrumentOperation.OnNewSample;
                    }
                    else if (physicalConfiguration is SerialConfiguration)
                    {
                        //Serial connections are too slow for online telegrams
                        channelConfiguration.WhenToSendOutTelegram
                                = Instrument.Common.InstrumentOperation.OnNewResult;
                    }
                }
            }
        }

    }
}
