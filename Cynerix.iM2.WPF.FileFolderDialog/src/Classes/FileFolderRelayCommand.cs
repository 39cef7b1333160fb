/*
 * Wraps a typed action and an optional predicate as a WPF ICommand, casting the untyped command
 * parameter to T before calling either delegate.
 */
namespace Cynerix.iM2.WPF.FileFolderDialog.Classes {
    using System;
    using System.Windows.Input;

    public class FileFolderRelayCommand<T> : ICommand {
        #region Fields

        private readonly Action<T> execute = null;
        private readonly Predicate<T> canExecute = null;

        #endregion

        #region Constructor

        public FileFolderRelayCommand(Action<T> execute): this(execute, null) {
        }

        public FileFolderRelayCommand(Action<T> execute, Predicate<T> canExecute) {
            if (execute == null) {
                throw new ArgumentNullException("execute");
            }
            this.execute = execute;
            this.canExecute = canExecute;
        }

        #endregion

        #region ICommand Members

        /// <summary>
        /// Handlers go onto CommandManager.RequerySuggested only when a predicate exists, because
        /// without one CanExecute is always true; the add and remove checks must stay identical so
        /// handlers are removed the way they were added.
        /// </summary>
        public event EventHandler CanExecuteChanged {
            add {
                if (canExecute != null) {
                    CommandManager.RequerySuggested += value;
                }
            }
            remove {
                if (canExecute != null) {
                    CommandManager.RequerySuggested -= value;
                }
            }
        }

        public void Execute(object parameter) {
            // A parameter that is not a T throws InvalidCastException, and null throws when T is a
            // value type.
            execute((T)parameter);
        }

        public bool CanExecute(object parameter) {
            return (canExecute == null) || canExecute((T)parameter);
        }

        #endregion
    }
}
