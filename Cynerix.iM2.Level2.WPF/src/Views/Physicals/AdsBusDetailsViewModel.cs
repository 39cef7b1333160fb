/*
 * View model for adding, editing or viewing one ADS bus configuration inside a physicals list. A
 * new configuration is either created by reflection from a given bus type with default settings,
 * or an existing one is passed in with an access level. In Edit mode, a memento of the
 * configuration is taken when editing begins, rolled back on cancel, and discarded on end or
 * dispose. Discarding it also clears HasChanges. DataSource and Model come from the parent list
 * view model.
 */
using System;
using System.Collections.ObjectModel;

using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.WPF.Common;
using Cynerix.iM2.Level2.WPF.Common.Memento.Specialized;

namespace Cynerix.iM2.Level2.WPF.Views.Physicals
{
    public class AdsBusDetailsViewModel : ViewModelBase
    {
        #region constructors

        /// <summary>
        /// Add path: builds a fresh configuration of busType and opens it with Add access.
        /// </summary>
        public AdsBusDetailsViewModel(PhysicalsListViewModel parentViewModel, Type busType)
            : this(parentViewModel, CreateNew(parentViewModel, busType), ObjectAccessLevel.Add)
        {
        }

        public AdsBusDetailsViewModel(PhysicalsListViewModel parentViewModel, AdsBusConfiguration physical, ObjectAccessLevel accessLevel)
        {
            _parentViewModel    = parentViewModel;
            Physical            = physical;
            AccessLevel         = accessLevel;

            // Physical and AccessLevel are assigned before BeginEdit is called, so both are set
            // when editing starts.
            BeginEdit();
        }

        /// <summary>
        /// busType must be AdsBusConfiguration or a subclass; a null or unrelated type fails
        /// IsAssignableFrom and throws ArgumentException. Activator.CreateInstance needs a public
        /// parameterless constructor on that type.
        /// </summary>
        private static AdsBusConfiguration CreateNew(PhysicalsListViewModel parentViewModel, Type busType)
        {
            if (typeof(AdsBusConfiguration).IsAssignableFrom(busType) == false)
            {
                throw new ArgumentException("invalid ads bus type specified");
            }

            var newAdsBus           = (AdsBusConfiguration)Activator.CreateInstance(busType);
            newAdsBus.AdsPort       = 301;
            newAdsBus.BufferCapacity = 128;
            newAdsBus.IndexGroup    = 0;
            newAdsBus.SwapLoByteHighByte = false;
            return newAdsBus;
        }

        #endregion

        #region methods

        /// <summary>
        /// Only Edit access takes a memento; Add and View have nothing to roll back, so cancel
        /// leaves their configuration as it is.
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

        /// <summary>
        /// Ending an edit keeps the changes, because the memento is dropped without a rollback.
        /// </summary>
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

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeMemento();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region properties

        public Type BusType
        {
            get { return _busType; }
        }

        public AdsBusConfiguration Physical
        {
            get { return _physical; }
            set
            {
                _physical = value;
                // BusType follows the runtime type of the assigned object, so a subclass instance
                // reports the subclass and a null Physical gives a null BusType.
                _busType = _physical == null ? null : _physical.GetType();

                OnPropertyChanged("Physical");
                OnPropertyChanged("BusType");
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

        #endregion

        #region fields

        private PhysicalsListViewModel _parentViewModel;
        private AdsBusConfiguration _physical;
        private Type _busType;
        private PhysicalConfigurationMemento _physicalMemento;

        #endregion

    }
}
