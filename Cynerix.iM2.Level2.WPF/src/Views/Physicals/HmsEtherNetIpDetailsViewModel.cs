/*
 * View model for adding, editing or viewing one HMS EtherNet/IP configuration in a physicals list.
 * It offers a fixed read-only list of COM port names and passes DataSource and Model through from
 * the parent list view model. In Edit mode, a memento taken when editing begins is rolled back on
 * cancel and discarded on end or dispose. Discarding it also clears HasChanges.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

using Cynerix.iM2.Level2;
using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.WPF.Common;
using Cynerix.iM2.Level2.WPF.Common.Memento.Specialized;

namespace Cynerix.iM2.Level2.WPF.Views.Physicals
{
    public class HmsEtherNetIpDetailsViewModel : ViewModelBase
    {
        #region constructors

        public HmsEtherNetIpDetailsViewModel(PhysicalsListViewModel parentViewModel)
            : this(parentViewModel, CreateNew(parentViewModel), ObjectAccessLevel.Add)
        {
        }

        public HmsEtherNetIpDetailsViewModel(PhysicalsListViewModel parentViewModel, HmsEtherNetIpConfiguration physical, ObjectAccessLevel accessLevel)
        {
            // The port list is built first, so Ports is already filled when Physical raises its
            // change notification.
            CreateDataSources();

            _parentViewModel    = parentViewModel;
            Physical            = physical;
            AccessLevel         = accessLevel;

            BeginEdit();
        }
         
        /// <summary>
        /// Fills the list with the names COM1 through COM100 in order, for example i = 7 gives
        /// "COM7", and wraps it read-only so callers cannot change it.
        /// </summary>
        private void CreateDataSources()
        {
            var ports = new List<string>();

            for (int i = 1; i <= 100; i++)
            {
                ports.Add("COM" + i.ToString());
            }

            _ports = new ReadOnlyCollection<string>(ports);
        }

        /// <summary>
        /// The Add path always starts from a default-constructed configuration; the parent is not
        /// consulted.
        /// </summary>
        private static HmsEtherNetIpConfiguration CreateNew(PhysicalsListViewModel parentViewModel)
        {
            return new HmsEtherNetIpConfiguration();
        }

        #endregion

        #region methods

        /// <summary>
        /// Only Edit access takes a memento, so cancel rolls back only edits to existing
        /// configurations.
        /// </summary>
        protected override void OnBeginEdit()
        {
            if (AccessLevel == ObjectAccessLevel.Edit)
            {
                _physicalMemento = new PhysicalConfigurationMemento(Physical);
            }
        }

        protected override void OnCancelEdit()
        {
            if (_physicalMemento != null)
            {
                _physicalMemento.RollbackChanges();
            }

            DisposeMemento();
        }

        protected override void OnEndEdit()
        {
            DisposeMemento();
        }

        private void DisposeMemento()
        {
            if (_physicalMemento != null)
            {
                _physicalMemento.Dispose();
                _physicalMemento = null;
            }

            HasChanges = false;
        }

        /// <summary>
        /// The memento is released only on explicit disposal, while the port list is dropped in
        /// either case, after which Ports returns null.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeMemento();
            }

            _ports = null;

            base.Dispose(disposing);
        }

        #endregion

        #region properties

        public HmsEtherNetIpConfiguration Physical
        {
            get { return _physical; }
            set
            {
                _physical = value;
                OnPropertyChanged("Physical");
            }
        }

        public PhysicalsListViewModel ParentViewModel
        {
            get { return _parentViewModel; }
        }

        public BindingsModel Model
        {
            get { return _parentViewModel.Model; }
        }

        public ObservableCollection<PhysicalConfiguration> DataSource
        {
            get { return _parentViewModel.DataSource; }
        }

        public ReadOnlyCollection<string> Ports
        {
            get { return _ports; }
        }        

        #endregion

        #region fields

        private PhysicalsListViewModel _parentViewModel;
        private HmsEtherNetIpConfiguration _physical;
        private ReadOnlyCollection<string> _ports;
        private PhysicalConfigurationMemento _physicalMemento;

        #endregion

    }
}
