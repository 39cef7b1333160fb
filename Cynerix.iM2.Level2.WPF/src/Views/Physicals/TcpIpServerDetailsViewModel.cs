/*
 * View model for editing one TCP/IP server configuration. It is built either around a new
 * configuration with default port, connection limit, buffer size and IP in Add mode, or around an
 * existing one with a given access level. The constructor stores the parent, assigns Physical and
 * starts an edit session. In Edit mode, OnBeginEdit snapshots the configuration in a memento that
 * a cancel rolls back. Ending, cancelling or disposing releases the snapshot and resets
 * HasChanges.
 */
using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.WPF.Common;
using Cynerix.iM2.Level2.WPF.Common.Memento.Specialized;
using System.Collections.ObjectModel;

namespace Cynerix.iM2.Level2.WPF.Views.Physicals
{
    public class TcpIpServerDetailsViewModel : ViewModelBase
    {
        #region Properties (Public)

        public TcpIpServerConfiguration Physical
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
        public TcpIpServerDetailsViewModel(PhysicalsListViewModel parentViewModel)
            : this(parentViewModel, CreateNew(parentViewModel), ObjectAccessLevel.Add)
        { }

        public TcpIpServerDetailsViewModel(PhysicalsListViewModel parentViewModel, TcpIpServerConfiguration physical, ObjectAccessLevel accessLevel)
        {
            this.parentViewModel = parentViewModel;
            Physical = physical;
            AccessLevel = accessLevel;

            BeginEdit();
        }

        private static TcpIpServerConfiguration CreateNew(PhysicalsListViewModel parentViewModel)
        {
            // Defaults for a new server are port 8520, 10 connections, a 65535-byte read buffer
            // and the IP text "any".
            TcpIpServerConfiguration newPhysical = new TcpIpServerConfiguration();
            newPhysical.Port = 8520;
            newPhysical.MaxConnections = 10;
            newPhysical.ReadBufferSize = 65535;
            newPhysical.IP = "any";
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
        
        private TcpIpServerConfiguration physical;
		
        /// <summary>
        /// Non-null only during an edit session opened in Edit mode.
        /// </summary>
        private PhysicalConfigurationMemento physicalMemento;
		
		#endregion Fields

    }
}
