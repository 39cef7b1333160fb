/*
 * View model for editing one serial physical configuration. It is built either around a new
 * configuration in Add mode, or around an existing one with a given access level. The constructor
 * fills the selectable option lists, stores the parent, and assigns Physical, which caches the
 * protocol id. It then starts an edit session. Only in Edit mode is a memento snapshot taken, so
 * cancelling can roll the configuration back. Model and DataSource are read through the parent
 * list view model.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Windows;
using Cynerix.iM2.Level2.Configuration;
using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.PhysicalLayer.Protocols;
using Cynerix.iM2.Level2.WPF.Common;
using Cynerix.iM2.Level2.WPF.Common.Memento.Specialized;
using Cynerix.iM2.Instrument.Common;

namespace Cynerix.iM2.Level2.WPF.Views.Physicals
{
    public class SerialDetailsViewModel : ViewModelBase
    {
        #region Properties (Public)

        /// <summary>
        /// Assigning recomputes the cached protocol id from the new configuration, or 0 when it is
        /// null; the only change notification raised is "Physical".
        /// </summary>
        public SerialConfiguration Physical
        {
            get
            {
                return physical;
            }
            set
            {
                physical = value;
                OnPropertyChanged("Physical");

                if (physical != null)
                {
                    protocolId = physical.GetProtocolId();
                }
                else
                {
                    protocolId = 0;
                }
            }
        }

        /// <summary>
        /// Reflects the configuration most recently assigned to Physical.
        /// </summary>
        public ProtocolId ProtocolId
        {
            get
            {
                return protocolId;
            }
        }

        /// <summary>
        /// These option lists are built once by CreateDataSources in the constructor and are null
        /// after Dispose.
        /// </summary>
        public ReadOnlyCollection<string> Ports
        {
			get
			{
			    return ports;
			}
        }

        public ReadOnlyCollection<int> BaudRates
        {
			get
			{
			    return baudRates;
			}
        }

        public ReadOnlyCollection<int> DataBits
        {
            get
            {
                return dataBits;
            }
        }

        public ReadOnlyCollection<int> StopBits
        {
            get
            {
                return stopBits;
            }
        }

        public ReadOnlyCollection<int> Parities
        {
            get
            {
                return parities;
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
        /// Delegates to the parent, so a null parentViewModel makes this throw a
        /// NullReferenceException.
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
        /// CreateNew runs before the other constructor's body. The protocolId argument is used only
        /// by the factory; Physical later reads the id back from the configuration.
        /// </summary>
        public SerialDetailsViewModel(PhysicalsListViewModel parentViewModel, ProtocolId protocolId)
            : this(parentViewModel, CreateNew(parentViewModel, protocolId), ObjectAccessLevel.Add)
        { }
		
        public SerialDetailsViewModel(PhysicalsListViewModel parentViewModel, SerialConfiguration physical, ObjectAccessLevel accessLevel)
        {
            // The option lists are filled before any property-change notification is raised by the
            // Physical assignment.
            CreateDataSources();

            this.parentViewModel = parentViewModel;
            Physical = physical;
            AccessLevel = accessLevel;

            // Starts the edit session; OnBeginEdit takes a snapshot only when AccessLevel is Edit.
            BeginEdit();
        }

        /// <summary>
        /// Default settings for a new configuration: no parity, one stop bit, 8 data bits and 9600
        /// baud, which is in the baud rate list.
        /// </summary>
        private static SerialConfiguration CreateNew(PhysicalsListViewModel parentViewModel, ProtocolId protocolId)
        {
            SerialConfiguration newPhysical = ConfigurationFactory.CreateSerial(protocolId);
            newPhysical.ParityEnum = System.IO.Ports.Parity.None;
            newPhysical.StopBitsEnum = System.IO.Ports.StopBits.One;
            newPhysical.DataBits = 8;
            newPhysical.BaudRate = 9600;
            return newPhysical;
        }

        #endregion Methods

        #region Methods (Protected)

        private void CreateDataSources()
        {
            List<string> ps = new List<string>();
            // Produces exactly 100 names, COM1 through COM100.
            for (int i = 1; i <= 100; i++)
            {
                ps.Add("COM" + i.ToString());
            }
            ports = new ReadOnlyCollection<string>(ps);

            List<int> bs = new List<int>() { 600, 1200, 2400, 4800, 9600, 14400, 19200, 38400, 56000, 57600, 115200 };
            baudRates = new ReadOnlyCollection<int>(bs);

            List<int> ds = new List<int>() { 7, 8 };
            dataBits = new ReadOnlyCollection<int>(ds);

            // Stop bits and parities are offered as plain integers rather than enum values.
            List<int> ss = new List<int>() { 0, 1, 2 };
            stopBits = new ReadOnlyCollection<int>(ss);

            List<int> ps2 = new List<int>() { 0, 1, 2, 3, 4 };
            parities = new ReadOnlyCollection<int>(ps2);

        }

        /// <summary>
        /// In Add mode no snapshot exists, so a cancel only resets HasChanges.
        /// </summary>
        protected override void OnBeginEdit()
        {
            if (AccessLevel == ObjectAccessLevel.Edit)
            {
                physicalMemento = new PhysicalConfigurationMemento(physical);
            }
        }

        protected override void OnCancelEdit()
        {
            // The rollback must happen before DisposeMemento, which discards the snapshot.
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
        /// Can be called more than once; after the first call the null check leaves only the
        /// HasChanges reset.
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
        /// Disposing releases the snapshot without rolling back, so pending edits stay on the
        /// configuration.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeMemento();
                ports = null;
                baudRates = null;
                dataBits = null;
                stopBits = null;
                parities = null;
            }
            base.Dispose(disposing);
        }

        #endregion Methods

        #region Fields

        private PhysicalsListViewModel parentViewModel;
        
        private SerialConfiguration physical;
        
        private ProtocolId protocolId;
        
        private ReadOnlyCollection<string> ports;
        private ReadOnlyCollection<int> baudRates;
        private ReadOnlyCollection<int> dataBits;
        private ReadOnlyCollection<int> stopBits;
        private ReadOnlyCollection<int> parities;
        
        /// <summary>
        /// Non-null only from BeginEdit in Edit mode until the edit ends, is cancelled or the view
        /// model is disposed.
        /// </summary>
        private PhysicalConfigurationMemento physicalMemento;
		
		#endregion Fields

    }
}
