/*
 * Edits one HmsProfibusConfiguration on behalf of the physicals list. Construction builds fixed
 * pick lists, stores the parent and configuration, sets the access level and then begins editing.
 * Only in Edit access does OnBeginEdit snapshot the configuration into a memento, so that
 * cancelling can roll it back. Ending and cancelling both dispose that memento and clear
 * HasChanges. DataSource and Model read through the parent list view model, and ProfibusType maps
 * the enum onto the configuration's integer Type.
 */
#region - Using Directives -

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.PhysicalLayer.Hms;
using Cynerix.iM2.Level2.WPF.Common;
using Cynerix.iM2.Level2.WPF.Common.Memento.Specialized;

#endregion - Using Directives -

namespace Cynerix.iM2.Level2.WPF.Views.Physicals
{
    public class HmsProfibusDetailsViewModel
        : ViewModelBase
    {
        #region - Fields -

        private PhysicalsListViewModel parentViewModel;
        private HmsProfibusConfiguration physical;
        private ReadOnlyCollection<string> ports;
        private ReadOnlyCollection<HmsProfibusType> profibusTypes;

        /// <summary>
        /// Non-null only from OnBeginEdit in Edit access until the edit ends, is cancelled or the
        /// object is disposed.
        /// </summary>
        private PhysicalConfigurationMemento physicalMemento = null;

        #endregion - Fields -

        #region - Constructor -

        /// <summary>
        /// Add mode on a fresh configuration; CreateNew ignores its argument.
        /// </summary>
        public HmsProfibusDetailsViewModel(PhysicalsListViewModel parentViewModel)
            : this(parentViewModel, CreateNew(parentViewModel), ObjectAccessLevel.Add)
        { }

        public HmsProfibusDetailsViewModel(PhysicalsListViewModel parentViewModel, HmsProfibusConfiguration physical, ObjectAccessLevel accessLevel)
        {
            CreateDataSources();

            this.parentViewModel = parentViewModel;
            this.Physical = physical;
            this.AccessLevel = accessLevel;

            // AccessLevel is assigned first because OnBeginEdit reads it to decide whether to take
            // a snapshot.
            this.BeginEdit();
        }

        private void CreateDataSources()
        {
            List<string> portsList = new List<string>();
            // Bounds are inclusive, giving 100 entries from "COM1" to "COM100".
            for (int index = 1; index <= 100; index++)
            {
                portsList.Add("COM" + index);
            }
            ports = new ReadOnlyCollection<string>(portsList);

            // Enum.GetValues returns an array of the enum type itself, so the cast holds; values
            // come in order of their underlying numbers.
            profibusTypes = new ReadOnlyCollection<HmsProfibusType>((HmsProfibusType[])Enum.GetValues(typeof(HmsProfibusType)));
        }

        private static HmsProfibusConfiguration CreateNew(PhysicalsListViewModel parentViewModel)
        {
            return new HmsProfibusConfiguration();
        }

        #endregion - Constructor -

        #region - Protected / Private Methods -

        #region - ViewModel Overrides -

        protected override void OnBeginEdit()
        {
            // Add and View access take no snapshot, so a cancel in those modes leaves changes on
            // the configuration.
            if (this.AccessLevel == ObjectAccessLevel.Edit)
            {
                this.physicalMemento = new PhysicalConfigurationMemento(this.physical);
            }
        }

        protected override void OnCancelEdit()
        {
            if (this.physicalMemento != null)
            {
                this.physicalMemento.RollbackChanges();
            }
            this.DisposeMemento();
        }

        protected override void OnEndEdit()
        {
            this.DisposeMemento();
        }

        /// <summary>
        /// Nulling the field makes repeat calls skip the memento, while HasChanges is cleared on
        /// every call.
        /// </summary>
        private void DisposeMemento()
        {
            if (this.physicalMemento != null)
            {
                this.physicalMemento.Dispose();
                this.physicalMemento = null;
            }

            this.HasChanges = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.DisposeMemento();
            }
            // The pick lists are released whether or not disposing is true.
            ports = null;
            profibusTypes = null;
            base.Dispose(disposing);
        }

        #endregion - ViewModel Overrides -

        #endregion - Protected / Private Methods -

        #region - Properties -

        public HmsProfibusConfiguration Physical
        {
            get { return physical; }
            set
            {
                physical = value;
                // Notifies on every assignment, even when the same object is assigned again.
                OnPropertyChanged("Physical");
            }
        }

        public PhysicalsListViewModel ParentViewModel
        {
            get { return this.parentViewModel; }
        }

        public BindingsModel Model
        {
            get { return this.parentViewModel.Model; }
        }

        public ObservableCollection<PhysicalConfiguration> DataSource
        {
            get { return this.parentViewModel.DataSource; }
        }

        public ReadOnlyCollection<string> Ports
        {
            get { return ports; }
        }

        public ReadOnlyCollection<HmsProfibusType> ProfibusTypes
        {
            get { return profibusTypes; }
        }

        public HmsProfibusType ProfibusType
        {
            // Requires Physical to be non-null; any stored integer casts, even one with no named
            // enum member.
            get { return (HmsProfibusType) Physical.Type; }
            set { Physical.Type = (int) value; }
        }

        #endregion - Properties -
    }
}
