/*
 * Base view model implementing IEditableObject, with an Editing flag that enforces the begin, then
 * cancel-or-end order. Its Apply, Save, Cancel and Close commands are created on demand. Execution
 * calls protected virtual hooks, and availability depends on HasChanges and HasValidationErrors.
 * Subclasses put snapshot and restore logic in OnBeginEdit, OnCancelEdit and OnEndEdit. Save,
 * Cancel and Close end or cancel the edit and then raise Closed, whose Cancel flag is true when
 * edits were discarded.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Cynerix.iM2.Level2.WPF.Common.Memento;

namespace Cynerix.iM2.Level2.WPF.Common
{
    /// <summary>
    /// Mode a view model is opened in; ViewModelBase only stores it in AccessLevel and raises
    /// change notification.
    /// </summary>
    [Serializable]
    public enum ObjectAccessLevel
    {
        View,
        Edit,
        Add
    };


    public abstract class ViewModelBase : NotificationObject, IEditableObject
    {
        public ViewModelBase()
        {
            // New view models start with HasChanges true, so Apply and Save are enabled from the
            // start unless validation errors are flagged.
            HasChanges = true;
        }

        private Boolean editing;

        private Boolean hasValidationErrors;
        private Boolean hasChanges;

        /// <summary>
        /// Only BeginEdit, CancelEdit and EndEdit change this flag.
        /// </summary>
        public Boolean Editing
        {
            get { return editing; }
            private set
            {
                if (editing != value)
                {
                    editing = value;
                    OnPropertyChanged("Editing");
                }
            }
        }

        /// <summary>
        /// Not computed here; whoever validates must set it for OnCanApply to disable Apply and
        /// Save.
        /// </summary>
        public Boolean HasValidationErrors
        {
            get { return hasValidationErrors; }
            set
            {
                if (hasValidationErrors != value)
                {
                    hasValidationErrors = value;
                    OnPropertyChanged("HasValidationErrors");
                }
            }
        }

        public Boolean HasChanges
        {
            get { return hasChanges; }
            set
            {
                if (hasChanges != value)
                {
                    hasChanges = value;
                    OnPropertyChanged("HasChanges");
                }
            }
        }

        /// <summary>
        /// Editing is set before OnBeginEdit, so the hook already sees it true; a second BeginEdit
        /// without ending or cancelling throws.
        /// </summary>
        public void BeginEdit()
        {
            if (Editing)
            {
                throw new InvalidOperationException("BeginEdit called when editing");
            }
            else
            {
                Editing = true;
                OnBeginEdit();
            }
        }

        /// <summary>
        /// Editing is cleared before OnCancelEdit runs, so a hook that calls BeginEdit can start a
        /// new edit.
        /// </summary>
        public void CancelEdit()
        {
            if (!Editing)
            {
                throw new InvalidOperationException("CancelEdit called when not editing");
            }
            else
            {
                Editing = false;
                OnCancelEdit();
            }
        }

        public void EndEdit()
        {
            if (!Editing)
            {
                throw new InvalidOperationException("EndEdit called when not editing");
            }
            else
            {
                Editing = false;
                OnEndEdit();
            }
        }

        protected virtual void OnBeginEdit()
        {
        }

        protected virtual void OnEndEdit()
        {
        }

        protected virtual void OnCancelEdit()
        {
        }


        #region Write methods

        /// <summary>
        /// Ends the edit without closing; it throws if no edit is open, because EndEdit requires
        /// Editing.
        /// </summary>
        protected virtual void OnApply()
        {
            EndEdit();
        }

        /// <summary>
        /// Example: HasChanges true and HasValidationErrors false give true. Any validation error
        /// disables Apply and, through OnCanSave, also Save and the save prompt on close.
        /// </summary>
        protected virtual Boolean OnCanApply()
        {
            return (HasChanges & !HasValidationErrors);
        }

        /// <summary>
        /// Closed with Cancel false signals that the edit was kept.
        /// </summary>
        protected virtual void OnSave()
        {
            EndEdit();
            OnClosed(new CancelEventArgs(false));
        }

        protected virtual Boolean OnCanSave()
        {
            return OnCanApply();
        }

        /// <summary>
        /// Closed with Cancel true signals that the edit was discarded.
        /// </summary>
        protected virtual void OnCancel()
        {
            CancelEdit();
            OnClosed(new CancelEventArgs(true));
        }

        protected virtual Boolean OnCanCancel()
        {
            return true;
        }

        protected virtual void OnClose()
        {
            // Edits that can be saved are kept, discarded or left open as the user answers; others are discarded.
            var result = OnCanSave()
                ? MessageBox.Show(
                    "Do you want to save your changes? Press Yes to save, No to discard them, or Cancel to keep editing.",
                    "Action required",
                    MessageBoxButton.YesNoCancel,
                    MessageBoxImage.Question)
                : MessageBoxResult.No;

            // Yes acts like Save and No like Cancel. Cancel leaves the edit open and raises no
            // Closed. When nothing can be saved, the No path runs without a dialog, so an edit
            // must be open or CancelEdit throws.
            switch (result)
            {
                case MessageBoxResult.Yes:
                    EndEdit();
                    OnClosed(new CancelEventArgs(false));
                    break;
                case MessageBoxResult.No:
                    CancelEdit();
                    OnClosed(new CancelEventArgs(true));
                    break;
                case MessageBoxResult.Cancel:
                    break;
            }
        }

        protected virtual Boolean OnCanClose()
        {
            return true;
        }

        public event EventHandler<CancelEventArgs> Closed;

        /// <summary>
        /// Handlers run synchronously; e.Cancel is not read after they return.
        /// </summary>
        protected virtual void OnClosed(CancelEventArgs e)
        {
            if (Closed != null)
            {
                Closed(this, e);
            }
        }

        private ICommand applyCommand;
        private ICommand saveCommand;
        private ICommand cancelCommand;
        private ICommand closeCommand;

        /// <summary>
        /// Created on first access and cached until Dispose; the same lazy pattern serves all four
        /// commands.
        /// </summary>
        public ICommand ApplyCommand
        {
            get
            {
                if (applyCommand == null)
                {
                    applyCommand = new RelayCommand(() => OnApply(), () => OnCanApply());
                }

                return applyCommand;
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                if (saveCommand == null)
                {
                    saveCommand = new RelayCommand(() => OnSave(), () => OnCanSave());
                }

                return saveCommand;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                {
                    cancelCommand = new RelayCommand(() => OnCancel(), () => OnCanCancel());
                }

                return cancelCommand;
            }
        }

        public ICommand CloseCommand
        {
            get
            {
                if (closeCommand == null)
                {
                    closeCommand = new RelayCommand(() => OnClose(), () => OnCanClose());
                }

                return closeCommand;
            }
        }

        #endregion

        #region AccessLevel

        ObjectAccessLevel accessLevel;

        public ObjectAccessLevel AccessLevel
        {
            get { return accessLevel; }
            set
            {
                if (accessLevel != value)
                {
                    accessLevel = value;
                    OnPropertyChanged("AccessLevel");
                }
            }
        }

        #endregion

        /// <summary>
        /// An open edit is cancelled first, so OnCancelEdit hooks run before the commands and
        /// Closed handlers are released.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                if (Editing)
                {
                    CancelEdit();
                }

                Closed = null;
                saveCommand = null;
                applyCommand = null;
                cancelCommand = null;
                closeCommand = null;
            }

            base.Dispose(disposing);
        }
    }
}
