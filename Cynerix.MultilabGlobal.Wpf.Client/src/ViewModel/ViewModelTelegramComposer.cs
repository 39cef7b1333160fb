/*
 * Backs a dialog that builds a telegram definition from an ordered list of blocks held in
 * ModelTelegramComposer. The constructor deserializes the telegram's TelegramString into
 * TelegramDefinitionBlocks and copies the same block references into a snapshot, which
 * TelegramHasChanges compares against to enable saving. Commands open a property dialog per block,
 * render the blocks against the model's test data as hex, ASCII and length, clear all blocks after
 * confirmation, and edit the test data. Saving serializes the blocks back into TelegramString,
 * inserts the telegram into the settings list when not in edit mode, and then invokes Closed with
 * true.
 */
namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    using Cynerix.MultilabGlobal.Service.General.DataEntities;
    using Cynerix.MultilabGlobal.Service.General.Enums;
    using Cynerix.MultilabGlobal.Service.General.Place;
    using Cynerix.MultilabGlobal.Service.General.Utils;
    using Cynerix.MultilabGlobal.Wpf.Client.Classes;
    using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;
    using Cynerix.MultilabGlobal.Wpf.Client.View.Windows;
    using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
    using Cynerix.MultilabGlobal.Wpf.Client.Model;
    using Cynerix.MultilabGlobal.Wpf.Client.Service;
    using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
    using Cynerix.MultilabGlobal.Telegrams;
    using Cynerix.MultilabGlobal.Wpf.Client.View;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Xml.Serialization;
    using System.Collections.ObjectModel;
    using System.Text.RegularExpressions;
    using Cynerix.iM2.Localization;
    using System.Windows;
    using System.Windows.Input;
    using Cynerix.MultilabGlobal.Wpf.Client.Properties;
    using System.Windows.Forms;


    public class ViewModelTelegramComposer : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Each command field stays null until its property is first read, and that instance is
        /// then reused on later reads.
        /// </summary>
        private ICommand _closeCommand;
        private ICommand _saveCommand;
        private ICommand _deleteAllCommand;
        private ICommand _editTelegramBlockCommand;
        private ICommand _testTelegramCommand;
        private ICommand _editTestDataCommand;
        /// <summary>
        /// Created in InitializeViewModel only when no model is set yet.
        /// </summary>
        private ModelTelegramComposer _model;

        /// <summary>
        /// settings details.
        /// </summary>
        private SettingsDetails _settingsDetails;

        /// <summary>
        /// Snapshot of telegram blocks in telegram definition.
        /// </summary>
        private List<TelegramBlockBase> _snapshot;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets an indicator for view mode.
        /// </summary>
        public bool EditMode { get; set; }

        public ICommand EditTestDataCommand
        {
            get
            {
                if (_editTestDataCommand == null)
                _editTestDataCommand = new RelayCommand<object>(p => { this.EditTestData(p); }, o => { return true; });
                
                return _editTestDataCommand;
            }
        }

        public ICommand DeleteAllCommand
        {
            get
            {
                // Disabled while there are no blocks, so the delete confirmation never opens for
                // an empty definition.
                if (_deleteAllCommand == null)
                _deleteAllCommand = new RelayCommand<object>(p => { this.DeleteAll(p); }, o => { return this.Model.TelegramDefinitionBlocks.Count > 0; });

                return _deleteAllCommand;
            }
        }

        public ICommand TestTelegramCommand
        {
            get
            {
                if (_testTelegramCommand == null)
                    _testTelegramCommand = new RelayCommand<object>(p => { this.TestTelegram(p); }, o => { return this.Model.TelegramDefinitionBlocks.Count > 0; });

                return _testTelegramCommand;
            }
        }

        public ICommand EditTelegramBlockCommand
        {
            get
            {
                if (_editTelegramBlockCommand == null)
                    _editTelegramBlockCommand = new RelayCommand<object>(p => { this.EditTelegramBlock(p); }, o => { return true; });

                return _editTelegramBlockCommand;
            }
        }

        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                    _closeCommand = new RelayCommand<object>(p => { this.OnClosed(p, false); }, o => { return true; });

                return _closeCommand;
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                // Save runs before OnClosed so that TelegramString and any settings insertion are
                // in place before the dialog reports true; it can run only with at least one block
                // and a change reported by TelegramHasChanges.
                if (_saveCommand == null)
                    _saveCommand = new RelayCommand<object>(p => { this.Save(p);  this.OnClosed(p, true); }, o => { return this.Model.TelegramDefinitionBlocks.Count > 0 && TelegramHasChanges(null); });

                return _saveCommand;
            }
        }


        public ModelTelegramComposer Model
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


        #endregion Properties

        #region Methodes

        /// <summary>
        /// The constructor dereferences Model without creating one, so Model must already be set by
        /// this method before the constructor body runs.
        /// </summary>
        protected override void InitializeViewModel()
        {
            if (Model == null)
            {
               Model = new ModelTelegramComposer();
            }
        }

        public ViewModelTelegramComposer(Cynerix.MultilabGlobal.Service.General.DataEntities.Telegram telegram, SettingsDetails details, bool editMode = false)
        {
            _settingsDetails = details;
            _snapshot = new List<TelegramBlockBase>();
            this.Model.SettingsDetails = _settingsDetails;
            this.Model.Telegram = telegram;
            EditMode = editMode;
            // A null or empty TelegramString leaves the model's block collection untouched and the
            // snapshot empty.
            if (telegram.TelegramString != null && telegram.TelegramString.Length > 0)
            {
                this.Model.TelegramDefinitionBlocks = new ObservableCollection<TelegramBlockBase>(Cynerix.MultilabGlobal.Telegrams.Telegram.Deserialize(telegram.TelegramString).Blocks);
                _snapshot.AddRange(this.Model.TelegramDefinitionBlocks);
            }
        }

        private void OnClosed(object o, bool dialogResult)
        {
            if (Closed != null)
                Closed(dialogResult);
        }

        /// <summary>
        /// Any parameter that is not a TelegramBlockBase is ignored.
        /// </summary>
        private void EditTelegramBlock(object o)
        {
            if (o is TelegramBlockBase)
            {
                var block = (TelegramBlockBase)o;

                if (IsConfigurable(o))
                {
                    var view = new WindowTelegramBlockProperty(block, _settingsDetails);
                    // Both the block and the dialog's model start an edit so that a cancelled
                    // dialog can roll back each of them.
                    block.BeginEdit();
                    view.ViewModel.Model.BeginEdit();
                    view.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    view.Owner = App.Current.MainWindow;
                    var result = view.ShowDialog();
                    // ShowDialog returns a nullable bool; null and false are both handled as a
                    // cancel.
                    if (result.HasValue && result.Value == true)
                    {
                        view.ViewModel.Model.EndEdit();
                        block.EndEdit();
                        block.SetHasChanges(true);
                        // The block raises a change notification for TypeId once its edits are
                        // committed.
                        block.OnPropertyChanged("TypeId");
                    }
                    else
                    {
                        // The change flag is read before CancelEdit and set again afterwards, so
                        // cancelling the dialog never clears a flag that was set before the
                        // rollback.
                        var hasChanges = block.HasChanges();
                        block.CancelEdit();
                        view.ViewModel.Model.CancelEdit();
                        if (hasChanges)
                            block.SetHasChanges(true);
                    }
                }
                else
                {
                    // Blocks with nothing to configure get an OK-only message window showing the
                    // block's text.
                    var confirmation =
                        new WindowGeneralConfirmation(
                            Cynerix.iM2.Localization.LocalizationManager.GetTranslatedText("TelegramBlocHasNoProperties"), block.ToString(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.None, null);
                    confirmation.WindowStyle = WindowStyle.None;
                    confirmation.Height = 300;
                    confirmation.Width = 400;
                    confirmation.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    confirmation.Owner = App.Current.MainWindow;
                    confirmation.ShowDialog();
                }
            }
        }

        /// <summary>
        /// A block counts as configurable when it advises at least one non-null formatter, or else
        /// when it has a public instance property without XmlIgnore. For example, a block with no
        /// formatters whose public properties all carry XmlIgnore returns false. The cast throws
        /// for non-blocks, which is why the caller checks the type first.
        /// </summary>
        private bool IsConfigurable(object o)
        {
            var isConfigurable = true;

            var block = (TelegramBlockBase)o;
            var formatter = block.GetAdvicedFormatters();

            if (formatter == null || formatter.Where(x => x != null).Count() == 0)
            {
                var properties = block.GetType().GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
                if (properties == null || properties.Where(x => x != null && (x.GetCustomAttributes(typeof(System.Xml.Serialization.XmlIgnoreAttribute), false) == null || x.GetCustomAttributes(typeof(System.Xml.Serialization.XmlIgnoreAttribute), false).Length == 0)).Count() == 0)
                {
                    isConfigurable = false;
                }
            }

            return isConfigurable;
        }

        private void TestTelegram(object o)
        {
            // A new Telegram is filled with the current block references so the composed bytes
            // match the editor's current order.
            var telegram = new Cynerix.MultilabGlobal.Telegrams.Telegram();
            foreach (var block in Model.TelegramDefinitionBlocks)
            {
                telegram.Blocks.Add(block);
            }
            var bytes = telegram.GetBytes(Model.TelegramData);
            this.Model.HexaDecimalValue = GetHexDisplayString(ByteConverter.GetHexString(bytes));
            this.Model.AsciiValue = ConvertToAsciiDisplayString(ByteConverter.Convert(bytes));
            this.Model.LengthValue = bytes.Length;
        }

        /// <summary>
        /// Spaces become '▪' and control characters 0 to 31 become '▫' so they stay visible, then a
        /// newline follows every full 16 characters. A 20-character string becomes 16 characters, a
        /// newline and 4 characters; a trailing partial group gets no newline.
        /// </summary>
        private string ConvertToAsciiDisplayString(string value)
        {
            value = value.Replace(' ', '▪');
            for (int i = 0; i < 32; i++)
            {
                value = value.Replace((char)i, '▫');
            }
            return Regex.Replace(value, ".{16}", m => string.Format("{0}\n", m.Value));
        }

        private string GetHexDisplayString(string value)
        {
            // The first pass appends two spaces after each full 24 characters. The second pass
            // cuts each full 52 characters, made of two such padded groups, to its first 49 and
            // adds a newline, which drops the last character of the second group and its two
            // spaces; a shorter trailing part is left as it is.
            return Regex.Replace(Regex.Replace(value, ".{24}", m => string.Format("{0}  ", m.Value)), ".{52}", m => string.Format("{0}\n", m.Value.Substring(0, 49)));
        }

        private void DeleteAll(object o)
        {
            var confirmation =
                  new WindowGeneralConfirmation(
                      Resources.Deleteallblocksinthetelegramdefinition, Resources.Delete, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.None, null);
            // The handler is attached before ShowDialog, and the blocks are cleared only when the
            // window closes with Yes.
            confirmation.Closed += (sender, e) =>
            {
                if (((WindowGeneralConfirmation)sender).DialogResult == System.Windows.Forms.DialogResult.Yes)
                    this.Model.TelegramDefinitionBlocks.Clear();
            };
            confirmation.WindowStyle = WindowStyle.None;
            confirmation.Height = 300;
            confirmation.Width = 400;
            confirmation.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            confirmation.Owner = App.Current.MainWindow;
            confirmation.ShowDialog();

        }

        private void EditTestData(object o)
        {
            // The model's test data object goes straight to the window; the dialog result is not
            // checked.
            var view = new WindowTelegramEditTestData(Model.TelegramData, this.Model.SettingsDetails);
            view.Owner = App.Current.MainWindow;
            view.ShowDialog();
        }

        private void Save(object o)
        {
            var telegram = new Cynerix.MultilabGlobal.Telegrams.Telegram();
            // The block list is copied into a new List before serializing.
            telegram.Blocks = new List<TelegramBlockBase>(Model.TelegramDefinitionBlocks);
            Model.Telegram.TelegramString =  telegram.SerializeToString();
            
            //closed with yes: add new telegram
            if (!EditMode)
            {
                // A new telegram receives its id from Utils.GetTelegramId before it is inserted.
                var newId = Utils.GetTelegramId(Model.Telegram);
                Model.Telegram.TelegramId = newId;
                var index = 0;
                // Finds the insertion point as the first existing telegram for which
                // string.Compare of its name against the new name returns 1, otherwise the end of
                // the list. With names A and C and a new name B: A gives -1 so the index becomes
                // 1, C gives 1 so the loop stops, and B is inserted at 1.
                foreach (var telegram1 in Model.SettingsDetails.Telegrams)
                {
                    if (string.Compare(telegram1.Name, Model.Telegram.Name) == 1)
                    {
                        break;
                    }
                    index++;
                }
                Model.SettingsDetails.Telegrams.Insert(index, Model.Telegram);
            }

            // The settings are flagged as changed in both new and edit mode.
            Model.SettingsDetails.HasChanges = true;
        }

        /// <summary>
        /// Checks go from cheapest to most detailed and return true at the first change found.
        /// </summary>
        public bool TelegramHasChanges(object o)
        {
            if (Model.Telegram.HasChanges)
                return true;

            // A different count catches added, deleted or cleared blocks.
            if (_snapshot.Count != this.Model.TelegramDefinitionBlocks.Count)
                return true;

            // References are compared by position, so a reordered or replaced block counts as a
            // change.
            for (int i = 0; i < _snapshot.Count; i++)
            {
                if(_snapshot[i]!= this.Model.TelegramDefinitionBlocks[i])
                    return true;
            }

            // In-place edits to a block are not seen by the reference checks, so each block's own
            // change flag is also consulted.
            foreach (var item in this.Model.TelegramDefinitionBlocks)
            {
                if (item.HasChanges())
                    return true;
            }

            return false;
        }
        #endregion Methodes
    }
}
