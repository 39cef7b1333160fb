/*
 * Code-behind for a telegram editor control with two data grids, SingleTelegram and MultiTelegram,
 * plus buttons for the communication log. Loaded and Unloaded attach and detach a handler that
 * presets new SingleTelegram rows, and Unloaded also drops any pending new row in either grid.
 * FinalizeEdits commits or cancels the open edits of every DataGrid inside the control, depending
 * on row validation. ClearLog and SaveLog read the selected communication from the dynamic
 * DataContext's Model. They then filter the shared Level2Log, held by the ViewModelTroubleShoot
 * stored in App.Current.Properties, by that communication's type. TestTelegramOutput runs a test
 * output for a telegram and a communication.
 */
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.iM2.Localization;
using Cynerix.iM2.WPF.FileFolderDialog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.IO;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.UserControls
{
    /// <summary>
    /// Interaction logic for Telegram.xaml
    /// </summary>
    public partial class Telegram : UserControl
    {
        /// <summary>
        /// Backed by _asciiMode, which starts as true; this class only stores the value.
        /// </summary>
        public bool AsciiMode { get { return _asciiMode; } set { _asciiMode = value; } }

        public Telegram()
        {
            InitializeComponent();


            // The handler is attached on Loaded and removed on Unloaded, so each time the control
            // is loaded it holds exactly one subscription.
            this.Loaded += new System.Windows.RoutedEventHandler(Telegram_Loaded);
            this.Unloaded += new System.Windows.RoutedEventHandler(Telegram_Unloaded);
        }

        void Telegram_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // A new delegate instance removes the earlier subscription because delegate equality
            // compares the target and the method.
            SingleTelegram.InitializingNewItem -= new InitializingNewItemEventHandler(SingleTelegram_InitializingNewItem);

            //Cancel possible [+] row
            var sItems = SingleTelegram.Items as System.ComponentModel.IEditableCollectionView;
            // A half-entered placeholder row is cancelled so it is not left in the source
            // collection once the control leaves the tree.
            if (sItems.IsAddingNew) sItems.CancelNew();
            var mItems = MultiTelegram.Items as System.ComponentModel.IEditableCollectionView;
            if (mItems.IsAddingNew) mItems.CancelNew();
        }

        void Telegram_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            SingleTelegram.InitializingNewItem += new InitializingNewItemEventHandler(SingleTelegram_InitializingNewItem);
        }

        /// <summary>
        /// Every row started through SingleTelegram's new-item row begins with
        /// ApplicationTypeAllApplications; the cast expects the new item to be an
        /// ApplicationTelegram.
        /// </summary>
        void SingleTelegram_InitializingNewItem(object sender, InitializingNewItemEventArgs e)
        {
            (e.NewItem as ApplicationTelegram).ApplicationType = TelegramApplicationType.ApplicationTypeAllApplications;
        }

        public ICommand TelegramComposerCommand
        {
            get
            {
                // The command is created on first access and the same instance is returned
                // afterwards, so bindings keep one stable command.
                if (_telegramComposerCommand == null)
                {
                    _telegramComposerCommand = new RelayCommand<object>(o => { TelegramComposer(o); });
                }
                return _telegramComposerCommand;
            }
        }

        /// <summary>
        /// Example: with cancel false, a grid with no flagged row commits its edit and a grid with
        /// one flagged row cancels; with cancel true, every grid cancels.
        /// </summary>
        public void FinalizeEdits(Boolean cancel = false)
        {
            WPFUtils.FindVisualChildren<DataGrid>(this).ToList().ForEach(x =>
            {
                if (HasDatagridError(x) || cancel)
                    DataGrid.CancelEditCommand.Execute(null, x);
                else
                    DataGrid.CommitEditCommand.Execute(null, x);
            });
        }

        /// <summary>
        /// Returns true if an child dagarow marked with an error
        /// </summary>
        /// <param name="dgvData"></param>
        /// <returns></returns>
        private Boolean HasDatagridError(DataGrid dgvData)
        {
            Boolean result = false;

            // Only rows present in the visual tree are inspected, and one flagged row is enough to
            // make the result true.
            WPFUtils.FindVisualChildren<DataGridRow>(dgvData).ToList().ForEach(x =>
            {
                //Validation.GetHasError holds all propagated errors of items of DataGrid
                if (System.Windows.Controls.Validation.GetHasError(x))
                {
                    result = true;
                }
            });

            return result;
        }

        private void TelegramComposer(object o)
        {
            MessageBox.Show("TODO");
        }

        #region Data Grid Event Handler

        /// <summary>
        /// One click on an editable cell that is not already in edit mode both selects it and gives
        /// it focus; read-only cells and cells already editing are left alone.
        /// </summary>
        private void DataGridCell_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataGridCell cell = sender as DataGridCell;
            if (cell != null && !cell.IsEditing && !cell.IsReadOnly)
            {
                DataGrid dataGrid = WPFUtils.FindParent<DataGrid>(cell);
                if (dataGrid != null)
                {
                    // With a cell-based SelectionUnit the cell itself is selected; with FullRow,
                    // the row containing it is selected instead.
                    if (dataGrid.SelectionUnit != DataGridSelectionUnit.FullRow)
                    {
                        if (!cell.IsSelected)
                            cell.IsSelected = true;
                    }
                    else
                    {
                        DataGridRow row = WPFUtils.FindParent<DataGridRow>(cell);
                        if (row != null && !row.IsSelected)
                        {
                            row.IsSelected = true;
                        }
                    }
                }
                // Focus is given even when no parent DataGrid was found.
                if (!cell.IsFocused)
                {
                    cell.Focus();
                }
            }
        }

        #endregion

        private void ClearLog(object sender, RoutedEventArgs e)
        {
            // The dynamic lookup resolves Model and SelectedCommunication at runtime, so the
            // DataContext only needs members with those names.
            dynamic dataContext = this.DataContext;
            if (dataContext != null)
            {
                dynamic model = dataContext.Model;
                if (model != null)
                {
                    // Nothing happens unless a Communication is selected. The matching entries are
                    // copied with ToList before removal so Level2Log is not changed while it is
                    // being enumerated. OnPropertyChanged("Level2Log") then tells bindings that
                    // the log changed.
                    if (model.SelectedCommunication is Communication comm)
                    {
                        ((ViewModelTroubleShoot)App.Current.Properties["ViewModelTroubleShoot"]).ModelTroubleShoot.Level2Log.Where(l => l.TypeOfCommunication == comm.CommunicationType).ToList().ForEach(c =>
                        {
                            ((ViewModelTroubleShoot)App.Current.Properties["ViewModelTroubleShoot"]).ModelTroubleShoot.Level2Log.Remove(c);
                        });

                        ((ViewModelTroubleShoot)App.Current.Properties["ViewModelTroubleShoot"]).ModelTroubleShoot.OnPropertyChanged("Level2Log");
                    }
                }
            }
        }

        private void SaveLog(object sender, RoutedEventArgs e)
        {
            dynamic dataContext = this.DataContext;
            if (dataContext != null)
            {
                dynamic model = dataContext.Model;
                if (model != null)
                {
                    if (model.SelectedCommunication is Communication comm)
                    {
                        // The suggested name comes from FileNameBuilder.Default with a txt
                        // extension, and the single filter maps "txt" to the translated
                        // "textfiles" label.
                        FileNameBuilder fileNamebuilder = new FileNameBuilder(FileNameBuilder.Default, "txt");
                        Dictionary<string, string> filters = new Dictionary<string, string>() { { "txt", LocalizationManager.GetTranslatedText("textfiles") } };
                        WindowGeneralOpenSaveFileFolder saveDialog = WPFUtils.GetSaveDialog(filters, fileNamebuilder);
                        saveDialog.Owner = App.Current.MainWindow;
                        saveDialog.ShowDialog();
                        // The file is written only when the dialog was accepted and
                        // RequestSaveConfirmation returns true for the chosen path;
                        // FileMode.Create replaces an existing file.
                        if (saveDialog.DialogResult == true && WPFUtils.RequestSaveConfirmation(saveDialog.SelectedPath))
                        {
                            try
                            {
                                StreamWriter file = new StreamWriter(new FileStream(saveDialog.SelectedPath, FileMode.Create));
                                // The same filter as in ClearLog applies, so only entries of the
                                // selected communication type are written, as text produced by
                                // Level2Log.GetWritableString.
                                file.Write(Level2Log.GetWritableString(((ViewModelTroubleShoot)App.Current.Properties["ViewModelTroubleShoot"]).ModelTroubleShoot.Level2Log.Where(l => l.TypeOfCommunication == comm.CommunicationType).ToList()));
                                file.Flush();
                                file.Close();
                                file.Dispose();
                            }
                            catch (Exception)
                            {
                                // Any exception while opening or writing the file ends in the same
                                // save-error prompt.
                                PromptHelper.PromptFileSaveException();
                            }
                        }
                    }
                }
            }
        }

        #region Fields

        private ICommand _telegramComposerCommand;
        private ICommand _testCommand;
        private bool _asciiMode = true;

        #endregion

        public ICommand TestTelegramOutput
        {
            get
            {
                if (_testTelegramOutput == null)
                {
                    _testTelegramOutput = new RelayCommand<object>(
                        o =>
                        {
                            // The command parameter is read as an object array: index 0 must be an
                            // ApplicationTelegram and index 1 a Communication, otherwise nothing
                            // happens.
                            Object[] param = o as Object[];
                            if(param[0] is ApplicationTelegram testTelegram && param[1] is Communication comm)
                            {
                                // GenerateSimulationArgument builds the argument from the telegram
                                // for the given communication, and a false result from
                                // TestOutputCommunication leads to the message below.
                                if(!Utils.TestOutputCommunication(testTelegram.GenerateSimulationArgument(comm)))
                                {
                                    // The current settings differ from the runtime settings show message
                                    WindowGeneralConfirmation.Show(LocalizationManager.GetTranslatedText("Lvl2TestSettingsDiff"), LocalizationManager.GetTranslatedText("Lvl2Test"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.None, null);
                                }
                            }
                        });
                }
                return _testTelegramOutput;
            }
        }

        private ICommand _testTelegramOutput;
    }
}
