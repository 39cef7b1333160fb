using System.Collections.Generic;

namespace Cynerix.MultilabGlobal.Wpf.Client.Classes.RemoteClients
{
    // The remote client's settings file (RemoteClientConnections.json); the remote client program is not in
    // this source tree, so the shape the deploy agent writes is kept here.

    /// <summary>
    /// The servers the remote client connects to.
    /// </summary>
    public class ClientSettings
    {
        public List<RemoteClientConnection> Connections { get; set; } = new List<RemoteClientConnection>();
    }

    public class RemoteClientConnection
    {
        public string Host { get; set; }
    }
}
