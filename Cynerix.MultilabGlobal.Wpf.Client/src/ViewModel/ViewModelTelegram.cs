/*
 * Manages the telegram list of one settings details object for a settings view: commands check
 * telegrams, select all of them, and edit, copy, add or delete them through dialogs. The
 * IsSelected flag on each telegram and Model.SelectedTelegram are the shared selection state that
 * every command reads, and every action ends by clearing it. The class also implements
 * IEditableObject: BeginEdit snapshots the list and each telegram, CancelEdit restores both, and
 * EndEdit commits them. Delete first scans the communication settings and refuses to remove any
 * telegram that is still referenced.
 */
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.Properties;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;
using Cynerix.MultilabGlobal.Wpf.Client.View.Windows;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    /// <summary>
    /// handles the <see cref="ModelTelegram"/> MVVM model
    /// </summary>
    public class ViewModelTelegram : ViewModelBase, IEditableObject
    {
        #region fields

        /// <summary>
        /// Each command field is filled lazily on the first read of its property and then reused,
        /// so bindings always get the same instance.
        /// </summary>
        ICommand _editCommand;
        ICommand _deleteCommand;
        ICommand _addCommand;
        ICommand _singleItemCheckedCommand;
        ICommand _selectAllCommand;
        ICommand _copyCommand;
        /// <summary>
        /// Backing value for AllItemsCheckedState, which SelectAll copies onto every telegram's
        /// IsSelected flag.
        /// </summary>
        bool _allItemsInListChecked;
        ModelTelegram _model;
        /// <summary>
        /// Shallow copy of the telegram list taken by BeginEdit. It holds the same Telegram
        /// objects, is null outside an edit session, and CancelEdit needs it to be non-null.
        /// </summary>
        List<Telegram> _telegramsMemento = null;
        #endregion

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewModelTelegram"/> class.
        /// </summary>
        public ViewModelTelegram()
            : base()
        {
        }

        /// <summary>
        /// Binds to the owner's model and starts a fresh edit session, so the state at this moment
        /// becomes the baseline that CancelEdit returns to.
        /// </summary>
        public ViewModelTelegram(SettingsDetails details, ViewModelSettingsOverview ownerViewModel)
            : this()
        {
            OwnerModel = ownerViewModel.Model;
            Model.SettingsDetails = details;
            // Calling EndEdit before BeginEdit commits any pending changes on the details, so the
            // new session starts from the current values.
            Model.SettingsDetails.EndEdit();
            Model.SettingsDetails.BeginEdit();
            BeginEdit();
            // Clears check marks left on the telegrams from earlier use of the same details.
            ClearSelection();
        }
        #endregion

        #region properties
        /// <summary>
        /// Accesses the MVVM <see cref="ModelTelegram"/> data model.
        /// </summary>
        public ModelTelegram Model
        {
            get
            {
                return _model;
            }
            set
            {
                if (_model != value)
                {
                    _model = value;
                    OnPropertyChanged(() => Model);
                }
            }
        }

        public Boolean AllItemsCheckedState
        {
            get { return _allItemsInListChecked; }
            set
            {
                _allItemsInListChecked = value;
                OnPropertyChanged(() => AllItemsCheckedState);
            }
        }

        public ICommand SingleItemCheckedCommand
        {
            get
            {
                if (_singleItemCheckedCommand == null)
                {
                    _singleItemCheckedCommand = new RelayCommand<Object>(o => { SingleTelegramChecked(); });
                }

                return _singleItemCheckedCommand;
            }
        }

        /// <summary>
        /// Toggling any single row drops the select-all state to false.
        /// </summary>
        void SingleTelegramChecked()
        {
            AllItemsCheckedState = false;
        }

        public ICommand SelectAllCommand
        {
            get
            {
                if (_selectAllCommand == null)
                {
                    _selectAllCommand = new RelayCommand<object>(o => { SelectAll(o); });
                }

                return _selectAllCommand;
            }
        }

        private void SelectAll(object o)
        {
            // ToList is only used to reach List.ForEach; the items are the same objects, so the
            // flags are set on the real telegrams.
            Model.SettingsDetails.Telegrams.ToList().ForEach(x => x.IsSelected = AllItemsCheckedState);
        }

        public ICommand EditCommand
        {
            get 
            {
                // The command can run only when exactly one telegram is checked, so the First call
                // in the action always finds a match. With two checked telegrams the command is
                // disabled.
                if (_editCommand == null)
                    _editCommand = new RelayCommand<object>(o =>
                    {
                        // With no highlighted telegram, the single checked telegram is used
                        // instead.
                        if (Model.SelectedTelegram == null)
                            Model.SelectedTelegram = Model.SettingsDetails.Telegrams.First(f => f.IsSelected);
                        Edit(Model.SelectedTelegram);

                    }, o => Model.SettingsDetails.Telegrams.Where(f => f.IsSelected).Count() == 1);

                return _editCommand; 
            }
        }

        public ICommand CopyCommand
        {
            get
            {
                // Follows the same exactly-one-checked rule and fallback as EditCommand.
                if (_copyCommand == null)
                    _copyCommand = new RelayCommand<object>(o =>
                    {
                        if (Model.SelectedTelegram == null)
                            Model.SelectedTelegram = Model.SettingsDetails.Telegrams.First(f => f.IsSelected);
                        Copy(Model.SelectedTelegram);

                    }, o => Model.SettingsDetails.Telegrams.Where(f => f.IsSelected).Count() == 1);

                return _copyCommand;
            }
        }

        public ICommand DeleteCommand
        {
            get 
            {
                if (_deleteCommand == null)
                    _deleteCommand = new RelayCommand<object>(o =>
                    {
                        this.Delete(o);
                    }, o => Model.SettingsDetails.Telegrams.Where(f => f.IsSelected).Count() > 0);
                return _deleteCommand; 
            }
        }

        public ICommand AddCommand
        {
            get 
            {
                if (_addCommand == null)
                    _addCommand = new RelayCommand<object>(o =>
                    {
                        // Clears SelectedTelegram so that Add does not carry over a previously
                        // highlighted telegram.
                        Model.SelectedTelegram = null;
                        this.Add(o);
                    }, o => true);
                return _addCommand;
            }
        }
        #endregion

        #region methods

        /// <summary>
        /// Initializes the view model. Overriden function called by base class <see cref="Initialize"/>.
        /// </summary>
        protected override void InitializeViewModel()
        {
            // Creates the model only when none has been assigned yet.
            if (Model == null)
            {
                Model = new ModelTelegram();
            }
        }

        /// <summary>
        /// Edits the telegram.
        /// </summary>
        /// <param name="o"></param>
        private void Edit(object o)
        {
            // ShowDialog blocks until the composer closes, and the selection is then cleared.
            WindowTelegramComposer window = new WindowTelegramComposer(Model.SelectedTelegram, Model.SettingsDetails, true);
            window.Owner = App.Current.MainWindow;
            window.ShowDialog();
            ClearSelection();
        }

        private void ClearSelection()
        {
            Model.SettingsDetails.Telegrams.ToList().ForEach(f => f.IsSelected = false);
            Model.SelectedTelegram = null;
        }

        /// <summary>
        /// Deletes the telegram.
        /// </summary>
        /// <param name="o"></param>
        private void Delete(object o)
        {
            StringBuilder messageBuilder = new StringBuilder();
            // The checked telegrams are copied to a list first, so the later Remove calls do not
            // change the sequence being enumerated.
            List<Telegram> deletionCandidates = Model.SettingsDetails.Telegrams.Where(f => f.IsSelected).ToList();
            foreach (Telegram telegram in deletionCandidates)
            {
                // Keyed by communication name, so a communication is listed once per telegram even
                // if it references that telegram several times.
                Dictionary<String, String> usage = new Dictionary<String, String>();
                foreach (Communication item in Model.SettingsDetails.CommunicationSettings)
                {
                    try
                    {
                        // DetailSettings is read dynamically. If a settings type lacks
                        // UseSingleTelegram or the telegram collections, a RuntimeBinderException
                        // is caught below and that communication counts as not using the telegram.
                        dynamic settings = item.DetailSettings;
                        ObservableCollection<ApplicationTelegram> applicationTelegram = null;
                        // Register-based communications are not scanned, so applicationTelegram
                        // stays null for them.
                        if (!item.UsesRegisters())
                        {
                            // check if the telegram is assigned
                            if (settings.UseSingleTelegram)
                                applicationTelegram = settings.SingleTelegramSettings;
                            else
                                applicationTelegram = settings.TelegramSettings;
                        }
                        if (applicationTelegram != null)
                        {
                            applicationTelegram.ToList().ForEach(t =>
                                {
                                    // References are matched by TelegramId, not by object
                                    // identity.
                                    if (telegram.TelegramId == t.TelegramId)
                                    {
                                        if (!usage.ContainsKey(item.Name))
                                        {
                                            usage.Add(item.Name, "  - " + item.Name + Environment.NewLine);
                                        }
                                    }
                                });
                        } 
                    }
                    catch (RuntimeBinderException)
                    {
                        // catch runtime exceptions to allow telegram deletion
                    }
                    catch (Exception ex)
                    {
                        // Any other failure is logged as a warning and the scan moves on to the
                        // next communication, again treating this one as not referencing the
                        // telegram.
                        MlgLogger.Instance.WriteLogEntryAssync("failure detecting telegram in use: " + ex.Message,
                            CategorySource.Application, TraceEventType.Warning, PriorityFilter.MediumPriority
                        );
                    }
                }
                // For each referenced telegram this adds its name, the in-use text and the
                // indented user list. For example, telegram T1 used by A and B yields lines "T1",
                // the in-use text, "  - A" and "  - B".
                if (usage.Keys.Count() != 0)
                {
                    string usageLines = "";
                    foreach (KeyValuePair<String, String> pair in usage)
                        usageLines += pair.Value;
                    messageBuilder.AppendLine(telegram.Name);
                    messageBuilder.AppendLine(Resources.TelegramInUse);
                    messageBuilder.AppendLine(usageLines);
                }
            }
            string message = messageBuilder.ToString();
            // An empty message means no candidate is referenced, and only then is confirmation
            // asked. If any candidate is in use, nothing is deleted and the user only sees the
            // usage list.
            if (message.Length == 0)
            {
                if (WindowGeneralConfirmation.Show(Resources.Confirmtelegramdeletion, Resources.Deletetelegram, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, null) == System.Windows.Forms.DialogResult.Yes)
                {
                    foreach (Telegram item in deletionCandidates)
                    {
                        Model.SettingsDetails.Telegrams.Remove(item);
                    }
                    // HasChanges is set only after a confirmed removal.
                    Model.HasChanges = true;
                }
            }
            else
            {
                WindowGeneralConfirmation.Show(message, Resources.Deletetelegram, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, null);
            }
            // The selection is cleared on every path: deleted, declined or blocked.
            ClearSelection();
        }

        /// <summary>
        /// Adds the telegram.
        /// </summary>
        /// <param name="o"></param>
        private void Add(object o)
        {
            // Clears the check marks before the dialog opens. The command has already nulled
            // SelectedTelegram.
            ClearSelection();


            // The dialog gets a new ObservableCollection built from the current list, plus the
            // details. The parameter o is used as the owner only when it is a Window and is null
            // otherwise.
            WindowAddTelegram window = new WindowAddTelegram(new ObservableCollection<Telegram>(Model.SettingsDetails.Telegrams), Model.SettingsDetails);
            LightBoxUtils.ShowFixedSizeWindow(window, o as Window);
        }

        /// <summary>
        /// Copies the telegram.
        /// </summary>
        /// <param name="o"></param>
        private void Copy(object o)
        {
            // The source is captured first because ClearSelection sets SelectedTelegram to null.
            Telegram source = Model.SelectedTelegram;
            ClearSelection();

            WindowAddTelegram window = new WindowAddTelegram(new ObservableCollection<Telegram>(Model.SettingsDetails.Telegrams), Model.SettingsDetails, source);
            LightBoxUtils.ShowFixedSizeWindow(window, o as Window);
        }

        /// <summary>
        /// Saves the telegram data.
        /// </summary>
        /// <param name="o"></param>
        private void Save(object o)
        {
            // Commits the current edit session.
            this.EndEdit();
        }

        public void BeginEdit()
        {
            // The snapshot restores list membership, and each telegram's own BeginEdit allows its
            // field changes to be reverted.
            _telegramsMemento = new List<Telegram>(Model.SettingsDetails.Telegrams);
            _telegramsMemento.ForEach(t => t.BeginEdit());
        }

        public void CancelEdit()
        {
            // Restores the original list and each snapshot telegram's values. The memento is kept,
            // so a repeated CancelEdit restores the same snapshot.
            Model.SettingsDetails.Telegrams = new List<Telegram>(_telegramsMemento);
            _telegramsMemento.ForEach(t => t.CancelEdit());
        }

        public void EndEdit()
        {
            // Commits every telegram now in the list, including ones added since BeginEdit, and
            // then ends the session by dropping the snapshot.
            Model.SettingsDetails.Telegrams.ToList().ForEach(t => t.EndEdit());
            _telegramsMemento = null;
        }
        #endregion
    }
}
