using System;
using Cynerix.iM2.WPF.FileFolderDialog.Classes;

namespace Cynerix.iM2.Level2.WPF.Common
{
    /// <summary>
    /// The command of 003 (FileFolderRelayCommand: CanExecute re-queried on CommandManager.RequerySuggested)
    /// taking handlers that ignore the command parameter, as RelayCommand passes them.
    /// </summary>
    public class RelayCommand<T> : FileFolderRelayCommand<T>
    {
        public RelayCommand(Action execute) : this(execute, null) { }

        public RelayCommand(Action execute, Func<bool> canExecute)
            : base(p => execute(), canExecute == null ? null : new Predicate<T>(p => canExecute()))
        {
        }
    }
}
