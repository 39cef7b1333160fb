using System;
using Cynerix.iM2.WPF.FileFolderDialog.Classes;

namespace Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands
{
    /// <summary>
    /// The client's command: 003's FileFolderRelayCommand (execute action, optional can-execute
    /// predicate, re-queried through CommandManager) under the name the view models use.
    /// </summary>
    public class RelayCommand<T> : FileFolderRelayCommand<T>
    {
        public RelayCommand(Action<T> execute) : base(execute)
        {
        }

        public RelayCommand(Action<T> execute, Predicate<T> canExecute) : base(execute, canExecute)
        {
        }
    }
}
