/*
 * View model for editing one TCP/IP client configuration. It is built either around a new
 * configuration with port 80 in Add mode, or around an existing one with a given access level. The
 * constructor stores the parent, assigns Physical and starts an edit session. In Edit mode,
 * OnBeginEdit snapshots the configuration in a memento that a cancel rolls back. Ending,
 * cancelling or disposing releases the snapshot and resets HasChanges.
 */
using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.WPF.Common;
using Cynerix.iM2.Level2.WPF.Common.Memento.Specialized;
using System.Collections.ObjectModel;

namespace Cynerix.iM2.Level2.WPF.Views.Physicals
{
    public class TcpIpClientDetailsViewModel : ViewModelBase
    {
        #region Properties (Public)

        public TcpIpClientConfiguration Physical
        {
            get
            {
                return physical;
            }
            set
            {
                physical = value;
                OnPropertyChanged("Physical");
            }
        }

        public PhysicalsListViewModel ParentViewModel
        {
            get
            {
                return parentViewModel;
            }
        }

        /// <summary>
        /// Model and DataSource delegate to the parent, which must therefore be non-null.
        /// </summary>
        public BindingsModel Model
        {
            get
            {
                return parentViewModel.Model;
            }
        }

        public ObservableCollection<PhysicalConfiguration> DataSource
        {
            get
            {
                return parentViewModel.DataSource;
            }
        }

        #endregion Properties

        #region Methods (Public)

        /// <summary>
        /// CreateNew runs before the chained constructor's body, and Add access means no snapshot
        /// is taken.
        /// </summary>
        public TcpIpClientDetailsViewModel(PhysicalsListViewModel parentViewModel)
            : this(parentViewModel, CreateNew(parentViewModel), ObjectAccessLevel.Add)
        { }
		
        public TcpIpClientDetailsViewModel(PhysicalsListViewModel parentViewModel, TcpIpClientConfiguration physical, ObjectAccessLevel accessLevel)
        {
            this.parentViewModel = parentViewModel;
            Physical = physical;
            AccessLevel = accessLevel;

            BeginEdit();
        }

        private static TcpIpClientConfiguration CreateNew(PhysicalsListViewModel parentViewModel)
        {
            // Only the port gets a default; every other setting keeps the constructor's value.
            TcpIpClientConfiguration newPhysical = new TcpIpClientConfiguration();
            newPhysical.Port = 80;
            return newPhysical;
        }

        #endregion Methods
        
        #region Methods (Protected)
		
        protected override void OnBeginEdit()
        {
            // New configurations have no earlier state to restore, so only Edit mode snapshots.
            if (AccessLevel == ObjectAccessLevel.Edit)
			{
				physicalMemento = new PhysicalConfigurationMemento(physical);
			}
        }

        protected override void OnCancelEdit()
        {
            // Rolls back before DisposeMemento discards the snapshot.
            if (physicalMemento != null)
            {
				physicalMemento.RollbackChanges();
			}
            DisposeMemento();
        }

        protected override void OnEndEdit()
        {
            DisposeMemento();
        }

        /// <summary>
        /// Can be called repeatedly; after the first call only the HasChanges reset has any effect.
        /// </summary>
        private void DisposeMemento()
        {
			if (physicalMemento != null)
			{
				physicalMemento.Dispose();
				physicalMemento = null;
			}
			HasChanges = false;
		}

        /// <summary>
        /// Releases the snapshot without rolling back, so pending edits stay on the configuration.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeMemento();
            }
            base.Dispose(disposing);
        }

        #endregion Methods
        
        #region Fields

        private PhysicalsListViewModel parentViewModel;
        
        private TcpIpClientConfiguration physical;
		
        /// <summary>
        /// Non-null only during an edit session opened in Edit mode.
        /// </summary>
        private PhysicalConfigurationMemento physicalMemento;
		
		#endregion Fields

    }
}
