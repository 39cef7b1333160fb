/*
 * Runs the change PIN dialog. The OK command checks the entered PINs against the security manager;
 * on success it confirms and closes the dialog with true, while Close and Cancel close it with
 * false. ChangePin reports each failure in a message box, logs it under the security priority
 * filter and switches the header to the invalid-PIN text, leaving the dialog open for another try.
 * The model holding the entered PINs is created in InitializeViewModel.
 */
using System;
using System.Windows.Forms;
using System.Windows.Input;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelChangePin : ViewModelBase
    {
        /// <summary>
        /// Header text for the view. It starts as the change PIN title and is replaced by the
        /// invalid-PIN text after a failed attempt.
        /// </summary>
        private string _pinHeader = Properties.Resources.ChangePIN;
        private ICommand _closeCommand;

        public string PinHeader
        {
            get { return _pinHeader; }
            set
            {
                _pinHeader = value;
                OnPropertyChanged(() => PinHeader);
            }
        }

        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand==null)_closeCommand = new RelayCommand<object>(o =>
                {
                    OnClosed(o, false);
                }, o => true);
                return _closeCommand;
            }
        }

        private ICommand _okCommand;
        public ICommand OkCommand
        {
            get
            {
                if (_okCommand==null)_okCommand =new RelayCommand<object>(o =>
                {
                    // Success is confirmed to the user before the dialog closes. A false result
                    // leaves the dialog open, since ChangePin has already shown the error.
                    if (ChangePin(o))
                    {
                        WindowGeneralConfirmation.Show(Properties.Resources.Changingpincodesucceeded,
                                Properties.Resources.ChangePIN, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        OnClosed(o, true);
                    }
                });
                return _okCommand;
            }
        }

        private ICommand _cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand==null)_cancelCommand =new RelayCommand<object>(o=>
                {
                    Cancel(o);
                }, o=>true);
                return _cancelCommand;
            }
        }

        [System.CLSCompliant(false)]
        public ModelChangePin Model { get; set; }

        protected override void InitializeViewModel()
        {
            Model = new ModelChangePin();
        }



        /// <summary>
        /// The checks run in this order, and each failure throws a SecurityException whose message
        /// becomes the error shown. The two new PINs must match and reach the model's minimum
        /// length. The old PIN must belong to a level, the new PIN must not belong to any level,
        /// and the old PIN's level must be below the current user's level.
        /// </summary>
        private bool ChangePin(object O)
        {
            try
            {
                SecurityLevel sec = SecurityManager.Instance.Current;
                string oldpin = Model.Pin;
                string newpin1 = Model.NewPin1;
                string newpin2 = Model.NewPin2;

                if (!string.Equals(newpin1, newpin2))
                {
                    throw new System.Security.SecurityException(Properties.Resources.Newpinverificationdoesnotmatch);
                }

                if (newpin1.Length < Model.MinimumPinLength)
                {
                    throw new System.Security.SecurityException(string.Format(Properties.Resources.Minimumnewpinlength, Model.MinimumPinLength));

                }

                SecurityLevel secOld = SecurityManager.Instance.GetByPin(oldpin);
                SecurityLevel secNew = SecurityManager.Instance.GetByPin(newpin1);

                if (secOld == null)
                {
                    throw new System.Security.SecurityException(Properties.Resources.Oldpininvalid);
                }

                if (secNew != null)
                {
                    throw new System.Security.SecurityException(Properties.Resources.Newpininuse);

                }

                // Users can only change PINs of lower levels. With a current level code of 3, an
                // old PIN of level 3 or higher is refused, while one of level 2 is accepted.
                if (secOld.LevelCode >= sec.LevelCode)
                {
                    throw new System.Security.SecurityException(Properties.Resources.Unauthorizedpin);
                }

                try
                {
                    // The change is keyed by the old level's code and its stored PIN hash. A false
                    // result is turned into an exception, so both kinds of failure end in the same
                    // invalid-PIN message, with the original kept as the inner exception.
                    var result = SecurityManager.Instance.
                        ChangePinCode(secOld.LevelCode, secOld.PinHash, newpin1);
                    if (!result) throw new Exception();

                }
                catch (Exception ex)
                {
                    throw new System.Security.SecurityException(Properties.Resources.Invalidpincodespecified, ex);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including those from the checks above, is logged, shown in an error
                // box and marked in the header. Returning false keeps the dialog open.
                MlgLogger.Instance.WriteLogEntryAssync(ex, "Failure changing Pin:",
                              System.Diagnostics.TraceEventType.Error, PriorityFilter.Security);
                WindowGeneralConfirmation.Show(ex.Message, Properties.Resources.Changepinerrors, MessageBoxButtons.OK, MessageBoxIcon.Error);
                PinHeader = Properties.Resources.Invalidpin;
                return false;
            }
        }

        private void Cancel(object a)
        {
            OnClosed(a, false);
        }

        /// <summary>
        /// Closed is read into a local first, so the null check and the call use the same delegate.
        /// </summary>
        private void OnClosed(object o, bool dialogResult)
        {
            var closed = Closed;
            if (closed != null) closed(dialogResult);
        }
    }
}
