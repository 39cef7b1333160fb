namespace Cynerix.iM2.Level2.WPF.Views.Telegrams.Formatted
{
    using Cynerix.iM2.Level2.Configuration.RegisterTelegrams;
    using Cynerix.iM2.Level2.DataLayer.Parsers;
    using Cynerix.iM2.Level2.Entities;
    using Cynerix.iM2.Level2.Utils;
    using Cynerix.iM2.Level2.WPF.Common;
    using Cynerix.iM2.Level2.WPF.Common.Memento.Specialized;
    using System.Collections.ObjectModel;

    public class FormattedValueTelegramDetailsViewModel : ViewModelBase
    {
        #region Private Fields

        private TelegramsListViewModel parentViewModel;
        private Telegram telegram;
        private TelegramMemento telegramMemento;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a new instance of the <see cref="FormattedValueTelegramDetailsViewModel"/> class.
        /// </summary>
        /// <param name="parentViewModel">The parent view model.</param>
        public FormattedValueTelegramDetailsViewModel(TelegramsListViewModel parentViewModel)
            : this(parentViewModel, CreateNew(parentViewModel), ObjectAccessLevel.Add)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="FormattedValueTelegramDetailsViewModel"/> class.
        /// </summary>
        /// <param name="parentViewModel">The parent view model.</param>
        /// <param name="telegram">The telegram to be displayed.</param>
        /// <param name="accessLevel">The permitted level to access the object.</param>
        public FormattedValueTelegramDetailsViewModel(TelegramsListViewModel parentViewModel, Telegram telegram, ObjectAccessLevel accessLevel)
        {
            this.parentViewModel = parentViewModel;
            this.Telegram = telegram;
            this.AccessLevel = accessLevel;

            this.BeginEdit();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Creates a new formatted value telegram.
        /// </summary>
        /// <param name="parentViewModel">The parent view model.</param>
        /// <returns>The newly created formatted value telegram.</returns>
        private static Telegram CreateNew(TelegramsListViewModel parentViewModel)
        {
            // A new formatted telegram comes from the model's factory and gets the model's parser
            // prototype. The same prototype instance is assigned here rather than a copy made in
            // this method.
            var telegram = parentViewModel.Model.TelegramFactory.CreateValueTelegram();
            telegram.Parser = parentViewModel.Model.FormattedValueTelegramParserPrototype;

            return telegram;
        }

        /// <summary>
        /// Occurs when the edit is started.
        /// </summary>
        protected override void OnBeginEdit()
        {
            // If this item is eligible for editing, start recording changes
            if (this.AccessLevel == ObjectAccessLevel.Edit)
            {
                // Only the Edit access level records a snapshot, so Add and View have nothing to
                // roll back on cancel.
                this.telegramMemento = new TelegramMemento(this.telegram);
            }
        }

        /// <summary>
        /// Occurs when the edit operation is cancelled.
        /// </summary>
        protected override void OnCancelEdit()
        {
            // Rollback any changes, if necessary will reset original state to the object under edit
            if (this.telegramMemento != null)
            {
                // Rollback must happen before DisposeMemento nulls the memento.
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
                // Disposing during an open edit only releases the memento and does not roll back
                // changes.
                this.DisposeMemento();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the parser telegram to be edited by this view model.
        /// </summary>
        public Telegram Telegram
        {
            get => this.telegram;
            set
            {
                this.telegram = value;
                this.OnPropertyChanged("Telegram");
            }
        }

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
