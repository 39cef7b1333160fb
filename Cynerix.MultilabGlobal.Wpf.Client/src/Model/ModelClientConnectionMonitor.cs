/*
 * Holds the array of remote client connection records for the connection monitor view.
 * InitializeModel loads the array from Utils.GetRemoteClientConnections. Later replacements go
 * through the Connections setter, which raises a change notification on every assignment, even
 * when the same array is assigned again.
 */
using System.Linq.Expressions;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Enums;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Client;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Service;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Service.General.Enums;
using System.Xml.Serialization;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    public class ModelClientConnectionMonitor: ModelBase
    {
        ClientConnectionInfo[] _connections;
        public ClientConnectionInfo[] Connections 
        {
            get { return _connections; }
            set 
            {
                this._connections = value;
                this.OnPropertyChanged("Connections");
            }
        }

        protected override void InitializeModel()
        {
            // Writes the field directly, so this load raises no Connections notification.
            _connections = Utils.GetRemoteClientConnections();
        }
    }
}
