/*
 * Backs a chooser for a physical connection type and protocol. The constructor copies the model's
 * physical option types and protocols into observable collections, preselects the first type and
 * selects the NoProtocol entry. NextCommand is created lazily and is enabled only while a type is
 * selected. Running it raises the close event with a non-cancelled CancelEventArgs. Dispose runs
 * the base first and then, when disposing, drops the model, the selection, the command and the
 * protocol list.
 */
#region - Using Directives -

using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using Cynerix.iM2.Level2.PhysicalLayer.Protocols;
using Cynerix.iM2.Level2.WPF.Common;

#endregion - Using Directives -

namespace Cynerix.iM2.Level2.WPF.Views.Physicals
{
    public class PhysicalOptionViewModel
        : ListViewModelBase<Type>
    {
        #region - Fields -

        private BindingsModel model;

        private Type selected;
        private ObservableCollection<ProtocolId> protocols;
        private ProtocolId selectedProtocol;

        #endregion - Fields -

        #region - Constructor -

        public PhysicalOptionViewModel(BindingsModel model)
        {
            this.model = model;

            this.DataSource = new ObservableCollection<Type>(this.model.PhysicalOptions);
            // An empty option list leaves Selected null, which keeps NextCommand disabled.
            this.Selected = this.DataSource.FirstOrDefault();

            this.Protocols = new ObservableCollection<ProtocolId>(this.model.PhysicalProtocols);
            // First throws InvalidOperationException if NoProtocol is missing from the model's
            // protocols.
            this.SelectedProtocol = this.Protocols.First(p => p == ProtocolId.NoProtocol);
        }

        #endregion - Construtor -

        #region - Protected / Private Methods -

        private void OnNext()
        {
            // Cancel is false, marking the close as accepted rather than cancelled.
            OnClosed(new System.ComponentModel.CancelEventArgs(false));
        }

        private bool OnCanNext()
        {
            return this.Selected != null;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                this.model = null;

                this.selected = null;

                // After this, reading NextCommand would build a new command, because the getter
                // recreates it when the field is null.
                this.nextCommand = null;

                this.protocols = null;
            }
        }
        #endregion - Protected / Private Methods -

        #region - Properties -

        #region - Commands -

        /// <summary>
        /// Built on first read and then reused, so every reader shares one instance.
        /// </summary>
        private RelayCommand nextCommand = null;
        public System.Windows.Input.ICommand NextCommand
        {
            get
            {
                if (nextCommand == null)
                {
                    nextCommand = new RelayCommand(() => { this.OnNext(); }, () => { return this.OnCanNext(); });
                }
                return nextCommand;
            }
        }
        #endregion - Commands -

        public Type Selected
        {
            get { return this.selected; }
            set
            {
                // Type instances are compared by reference; notification fires only on an actual
                // change.
                if (this.selected != value)
                {
                    this.selected = value;
                    this.OnPropertyChanged("Selected");
                }
            }
        }

        public ProtocolId SelectedProtocol
        {
            get { return this.selectedProtocol; }
            set
            {
                // Reassigning the current protocol raises no notification.
                if (this.selectedProtocol != value)
                {
                    this.selectedProtocol = value;
                    this.OnPropertyChanged("SelectedProtocol");
                }
            }
        }

        public ObservableCollection<ProtocolId> Protocols
        {
            get { return this.protocols; }
            set
            {
                // Replacing the list notifies; changes inside the same collection are reported by
                // the collection itself.
                if (this.protocols != value)
                {
                    this.protocols = value;
                    this.OnPropertyChanged("Protocols");
                }
            }
        }

        public BindingsModel Model
        {
            get { return this.model; }
        }
        #endregion - Properties -
    }
}
