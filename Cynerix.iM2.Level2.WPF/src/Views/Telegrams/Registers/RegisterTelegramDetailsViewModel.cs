namespace Cynerix.iM2.Level2.WPF.Views.Telegrams.Registers
{
    using Cynerix.iM2.Level2.Configuration.RegisterTelegrams;
    using Cynerix.iM2.Level2.Entities;
    using Cynerix.iM2.Level2.WPF.Common;
    using Cynerix.iM2.Level2.WPF.Common.Memento.Specialized;
    using Cynerix.iM2.Level2.WPF.Common.Wrappers;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    public class RegisterTelegramDetailsViewModel : ViewModelBase
    {
        #region Private Fields

        private RegisterTelegram telegram;
        private TelegramsListViewModel parentViewModel;
        private ReadOnlyCollection<RegisterTelegramBlockWrapper> availableBlocks;
        private System.Windows.Input.ICommand _useAvailableBlockCommand;
        private TelegramMemento telegramMemento;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a new instance of the <see cref="RegisterTelegramDetailsViewModel"/> class.
        /// </summary>
        /// <param name="parentViewModel">The parent view model.</param>
        public RegisterTelegramDetailsViewModel(TelegramsListViewModel parentViewModel)
            : this(parentViewModel, CreateNew(parentViewModel), ObjectAccessLevel.Add)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="RegisterTelegramDetailsViewModel"/> class.
        /// </summary>
        /// <param name="parentViewModel">The parent view model.</param>
        /// <param name="telegram">The telegram to be displayed.</param>
        /// <param name="accessLevel">The permitted level to access the object.</param>
        public RegisterTelegramDetailsViewModel(TelegramsListViewModel parentViewModel, RegisterTelegram telegram, ObjectAccessLevel accessLevel)
        {
            this.parentViewModel = parentViewModel;
            this.Telegram = telegram;
            this.AccessLevel = accessLevel;

            // The available blocks must be populated before BeginEdit, because the list reads
            // Model through the parent view model, which has to be set first.
            this.PopulateAvailableBlocks();

            this.BeginEdit();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Creates a new register telegram.
        /// </summary>
        /// <returns>The newly created register telegram.</returns>
        private static RegisterTelegram CreateNew(TelegramsListViewModel parentViewModel)
        {
            // New register telegrams get fixed defaults here: a capacity of 128, low byte first,
            // no swapping, no collating and guarding enabled.
            var telegram = new RegisterTelegram();

            // Default DataCollection settings for register telegrams
            telegram.DataCollection.Capacity = 128;
            telegram.DataCollection.ByteOrder = Utils.ByteOrder.LittleEndian;
            telegram.DataCollection.ByteSwappingMode = Utils.ByteSwappingMode.None;
            telegram.DataCollection.IsCollating = false;
            telegram.DataCollection.IsGuarding = true;

            return telegram;
        }

        /// <summary>
        /// Populates the available blocks.
        /// </summary>
        private void PopulateAvailableBlocks()
        {
            var entries = new List<RegisterTelegramBlockWrapper>();

            var availableOptions = this.Model.RegisterTelegramBlockOptions;
            // With no options, the list ends up empty rather than null, so bindings and the
            // command can always enumerate it.
            if (availableOptions != null && availableOptions.Count > 0)
            {
                foreach (Type option in availableOptions)
                {
                    var wrapper = new RegisterTelegramBlockWrapper();
                    wrapper.IsSelected = false;
                    // Each option type is instantiated only to serve as a template for display and
                    // sorting; the instance shown in the list is never placed into a telegram.
                    wrapper.Value = (RegisterTelegramBlock)Activator.CreateInstance(option);

                    entries.Add(wrapper);
                }

                // Sorting by TypeId keeps the list order independent of the order in which the
                // model reports the option types.
                entries.Sort((a, b) => a.Value.TypeId.CompareTo(b.Value.TypeId));
            }

            // Initialize the Available Blocks list
            this.availableBlocks = new ReadOnlyCollection<RegisterTelegramBlockWrapper>(entries);
        }

        /// <summary>
        /// Occurs when the edit is started.
        /// </summary>
        protected override void OnBeginEdit()
        {
            // If this item is eligible for editing, start recording changes
            if (this.AccessLevel == ObjectAccessLevel.Edit)
            {
                // Only the Edit access level records a snapshot; Add and View leave the memento
                // null, so cancelling a new telegram rolls nothing back.
                this.telegramMemento = new TelegramMemento(this.telegram);
            }
        }

        /// <summary>
        /// Occurs when the user invokes the Use Available Block command.
        /// </summary>
        private void OnUseAvailableBlock()
        {
            // The selection is copied to an array first, so adding to the data collection cannot
            // disturb the enumeration of the available list.
            var items = this.AvailableBlocks.Where(a => a.IsSelected).ToArray();
            foreach (var item in items)
            {
                // A fresh instance of the selected block's type is created per use, so adding the
                // same block twice yields two independent blocks rather than one shared template
                // object.
                var importedBlock = (RegisterTelegramBlock)Activator.CreateInstance(item.Value.GetType());
                this.Telegram.DataCollection.Add(importedBlock);
            }
        }

        /// <summary>
        /// Occurs when the command handler calls CanExecute to determine if the Use Available Block can execute.
        /// </summary>
        /// <returns>A value indicating whether the command can be executed.</returns>
        private bool OnCanUseAvailableBlock() => true;

        /// <summary>
        /// Occurs when the edit operation is cancelled.
        /// </summary>
        protected override void OnCancelEdit()
        {
            // Rollback any changes, if necessary will reset original state to the object under edit
            if (this.telegramMemento != null)
            {
                // Rollback must run before DisposeMemento, which nulls the memento and would
                // otherwise lose the recorded original state.
                this.telegramMemento.RollbackChanges();
            }

            this.DisposeMemento();
        }

        /// <summary>
        /// Occurs when the edit was ended.
        /// </summary>
        protected override void OnEndEdit()
        {
            this.DisposeMemento();
        }

        /// <summary>
        /// Disposes the memento instance.
        /// </summary>
        private void DisposeMemento()
        {
            // Finalize ongoing changes by disposing the memento
            if (this.telegramMemento != null)
            {
                this.telegramMemento.Dispose();
                this.telegramMemento = null;
            }

            // Mark changes processed
            this.HasChanges = false;
        }

        /// <summary>
        /// Disposes all resources used by this instance.
        /// </summary>
        /// <param name="disposing">A value indicating whether managed resources should be disposed.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing while an edit is still open discards the memento without rolling back,
                // so unsaved edits stay on the telegram.
                this.DisposeMemento();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the parser telegram to be edited by this view model.
        /// </summary>
        public RegisterTelegram Telegram
        {
            get => this.telegram;
            set
            {
                this.telegram = value;
                this.OnPropertyChanged("Telegram");
            }
        }

        /// <summary>
        /// Gets the use available block command.
        /// </summary>
        public System.Windows.Input.ICommand UseAvailableBlockCommand
        {
            get
            {
                if (this._useAvailableBlockCommand == null)
                {
                    // The command is created lazily and cached, so every binding and the
                    // double-click handler share one instance.
                    this._useAvailableBlockCommand = new RelayCommand(() => this.OnUseAvailableBlock(), () => this.OnCanUseAvailableBlock());
                }

                return this._useAvailableBlockCommand;
            }
        }

        /// <summary>
        /// Gets the available blocks collections.
        /// </summary>
        public ReadOnlyCollection<RegisterTelegramBlockWrapper> AvailableBlocks => this.availableBlocks;

        /// <summary>
        /// Gets the parent view model.
        /// </summary>
        public TelegramsListViewModel ParentViewModel => this.parentViewModel;

        /// <summary>
        /// Gets a reference to the binding model.
        /// </summary>
        public BindingsModel Model => this.parentViewModel.Model;

        /// <summary>
        /// Gets a reference to the list of telegrams shown in the parent <see cref="TelegramsListViewModel"/>.
        /// </summary>
        public ObservableCollection<Telegram> DataSource => this.parentViewModel.DataSource;

        #endregion
    }
}
