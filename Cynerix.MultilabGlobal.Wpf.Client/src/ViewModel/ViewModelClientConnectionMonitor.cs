/*
 * Holds a connection-monitor model created in InitializeViewModel and offers a close command that
 * is always enabled.
 */
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using System.Windows.Input;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelClientConnectionMonitor : ViewModelBase
    {
        #region Fields

        protected override void InitializeViewModel()
        {
            this.Model = new ModelClientConnectionMonitor();
        }

        public ModelClientConnectionMonitor Model { get; set; }

        private ICommand _closeCommand;

        #endregion
        #region Commands

        public ICommand CloseCommand
        {
            get
            {
                _closeCommand = _closeCommand ?? new RelayCommand<object>(o => this.OnClosed(o, false), o => true);
                return _closeCommand;
            }
        }

        /// <summary>
        /// Raises the base Closed delegate with false, the value CloseCommand always passes;
        /// nothing happens when no handler is attached.
        /// </summary>
        private void OnClosed(object o, bool dialogResult)
        {
            if (Closed != null)
                Closed(dialogResult);
        }

        #endregion
    }
}
