/*
 * Non-generic RelayCommand<object> that forwards parameterless execute and can-execute delegates
 * to the generic base constructors.
 */
namespace Cynerix.iM2.Level2.WPF.Common
{
    using System;
    public class RelayCommand : RelayCommand<object>
    {
        public RelayCommand(Action execute) : base(execute) { }
        public RelayCommand(Action execute, Func<bool> canExecute) : base(execute, canExecute) { }
    }
}
