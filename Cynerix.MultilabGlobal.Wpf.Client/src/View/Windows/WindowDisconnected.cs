/*
 * Shows a notice that the client is offline, with a localized reason and a countdown that leads
 * back to a reconnect attempt. The constructor reads the client type from configuration to decide
 * which ways out are enabled. It then sets the reason text and starts the countdown at
 * TIMEOUTSECONDS, but the timer itself is created only once the window has loaded. Each tick
 * lowers the countdown by one through the bound property, mouse movement resets it, and reaching
 * zero runs the back command, which restarts the client.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Windows {
    /// <summary>
    /// Interaction logic for WindowDisconnected.xaml
    /// </summary>
    public partial class WindowDisconnected : Window, INotifyPropertyChanged {
        #region Fields

        public enum OfflineReasons {
            UnableToConnect,
            ConnectionLost
        }

        /// <summary>
        /// Countdown start value in seconds, and also the value restored on every mouse movement.
        /// </summary>
        private int TIMEOUTSECONDS = 30;
        private System.Windows.Input.ICommand _rebootCommand;
        private System.Windows.Input.ICommand _backCommand;
        private System.Windows.Input.ICommand _exitToOperatingSystemCommand;
        private Timer _timer;
        private int _secondsRemaining;

        private bool _canReboot;
        private bool _canExitToOperatingSystem;

        #endregion

        #region Ctor

        public WindowDisconnected(OfflineReasons reason) {
            InitializeComponent();
            DataContext = this;

            MlgClientType clientType = Cynerix.MultilabGlobal.Service.General.Utils.Utils.GetMlgClientTypeFromConfiguration();
            // Local clients may both reboot and exit to the operating system, Remote clients may
            // only exit, and any other client type gets neither.
            _canReboot = clientType == MlgClientType.Local;
            _canExitToOperatingSystem = clientType == MlgClientType.Local || clientType == MlgClientType.Remote;

            Reason = reason;
            ReasonMessage = GetReasonMessage(Reason);
            // Set through the property so bindings get a change notification; 30 differs from the
            // field's initial 0, so the event is raised.
            SecondsRemaining = TIMEOUTSECONDS;

            // The timer is created in the Loaded handler rather than here, so the countdown begins
            // once the window has loaded.
            Loaded += WindowDisconnected_Loaded;
        }

        #endregion

        #region Properties

        public OfflineReasons Reason { get; set; }
        public string ReasonMessage { get; set; }
        public bool CanReboot {
            get { return _canReboot; }
        }

        /// <summary>
        /// Command for rebooting the client machine
        /// </summary>
        public System.Windows.Input.ICommand RebootCommand {
            get {
                // Created on first access and reused afterwards; its can-execute check always
                // returns true.
                if(_rebootCommand == null) _rebootCommand = new Assets.Commands.RelayCommand<object>(o => ExecuteRebootCommand(), o => true);
                return _rebootCommand;
            }
        }

        public System.Windows.Input.ICommand BackCommand {
            get {
                if(_backCommand == null) _backCommand = new Assets.Commands.RelayCommand<object>(o => ExecuteBackCommand(), o => true);
                return _backCommand;
            }
        }

        public System.Windows.Input.ICommand ExitToOperatingSystemCommand {
            get {
                // Opens a command prompt; whether it can execute depends on the client type
                // checked in the constructor.
                if(_exitToOperatingSystemCommand == null) _exitToOperatingSystemCommand = new Assets.Commands.RelayCommand<object>(o => System.Diagnostics.Process.Start("cmd.exe"), o => _canExitToOperatingSystem);
                return _exitToOperatingSystemCommand;
            }
        }

        public int SecondsRemaining {
            get { return _secondsRemaining; }
            set {
                // Notifies only on a real change, so assigning the current value again raises no
                // event.
                if(_secondsRemaining != value) {
                    _secondsRemaining = value;
                    OnPropertyChanged("SecondsRemaining");
                }
            }
        }

        #endregion

        #region CommandExecution

        /// <summary>
        /// Excecute the reboot command and shutdown the application (so that the watchdog can do the reboot)
        /// </summary>
        private void ExecuteRebootCommand() {
            var dr = Mockup.WindowGeneralConfirmation.Show(LocalizationManager.GetTranslatedText("Rebootingthemachinewillabruptanymeasurementsinprogressareyousureyouwanttoreboot"),
                                                           LocalizationManager.GetTranslatedText("Rebootprompt"),
                                                           System.Windows.Forms.MessageBoxButtons.YesNoCancel,
                                                           System.Windows.Forms.MessageBoxIcon.Exclamation);

            // Only Yes goes on; No and Cancel leave the window open with the countdown still
            // running.
            if(dr == System.Windows.Forms.DialogResult.Yes) {
                try {
                    try {
                        // Asks Windows to restart at once: /r means restart and /t 0 means no
                        // delay.
                        System.Diagnostics.Process.Start("ShutDown", "/r /t 0");
                    }
                    catch(Exception exc) {
                        MlgLogger.Instance.WriteLogEntryAssync(exc, "Failure rebooting machine:", TraceEventType.Error, PriorityFilter.High);
                    }
                }
                finally {
                    // Runs whether or not the shutdown process could be started, so the
                    // application ends with exit code -1 in both cases.
                    Environment.Exit(-1);
                }
            }
        }

        private void ExecuteBackCommand() {
            Cynerix.MultilabGlobal.Service.General.Utils.Utils.RestartClient(0); //reconnect
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Gets the reason of the call to the appropiate resourcecode
        /// </summary>
        private string GetReasonMessage(OfflineReasons reason) {
            // An enum value not matched by the switch leaves this empty message.
            var result = string.Empty;
            switch(reason) {
                case OfflineReasons.UnableToConnect:
                    result = LocalizationManager.GetTranslatedText("UnableToConnect");
                    break;
                case OfflineReasons.ConnectionLost:
                    result = LocalizationManager.GetTranslatedText("ConnectionLost");
                    break;
            }

            return result;
        }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName) {
            if(PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private void WindowDisconnected_Loaded(object sender, RoutedEventArgs e) {
            _timer = new Timer(1000);
            _timer.Enabled = true;
            _timer.Elapsed += (ts, te) => {
                // The decrement goes through the property, which raises a change, and the new
                // value is compared with zero. Starting from 30, the thirtieth tick with no mouse
                // movement reaches 0 and triggers the back command.
                if((SecondsRemaining = SecondsRemaining - 1) == 0) BackCommand.Execute(null);  //auto execute back command
            };
        }

        private void Window_PreviewMouseMove(object sender, MouseEventArgs e) {
            // Any mouse movement over the window starts the countdown again from the full timeout.
            SecondsRemaining = TIMEOUTSECONDS;
        }

        #endregion
    }
}
