using System.Collections.Generic;
using System.Collections.ObjectModel;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    /// <summary>An instrument (service host) a remote client can connect to.</summary>
    public class RemoteInstrument
    {
        public string Name { get; set; }

        /// <summary>IP address or DNS name of the instrument.</summary>
        public string Address { get; set; }
    }

    /// <summary>
    /// The instruments known to this remote client, kept in isolated storage, and the one chosen
    /// to connect to.
    /// </summary>
    public class ModelRemoteInstrumentConnection : ModelBase
    {
        private const string StorageName = "RemoteInstruments";
        private RemoteInstrument _selectedInstrument;

        public ModelRemoteInstrumentConnection()
        {
            Instruments = new ObservableCollection<RemoteInstrument>(
                IsolatedStorage.DeSerializeObject<List<RemoteInstrument>>(StorageName) ?? new List<RemoteInstrument>());
        }

        public ObservableCollection<RemoteInstrument> Instruments { get; private set; }

        public RemoteInstrument SelectedInstrument
        {
            get { return _selectedInstrument; }
            set { _selectedInstrument = value; OnPropertyChanged("SelectedInstrument"); }
        }

        public void Add(RemoteInstrument instrument)
        {
            Instruments.Add(instrument);
            Store();
        }

        public void Remove(RemoteInstrument instrument)
        {
            Instruments.Remove(instrument);
            Store();
        }

        private void Store()
        {
            IsolatedStorage.SerializeObject(new List<RemoteInstrument>(Instruments), StorageName);
        }
    }
}
