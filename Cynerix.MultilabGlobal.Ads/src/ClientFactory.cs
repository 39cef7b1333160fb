using System.Collections.Generic;
using Cynerix.MultilabGlobal.Ads.Constants;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.iM2.General.Utils;
using TwinCAT;
using TwinCAT.Ads;

namespace Cynerix.MultilabGlobal.Ads
{
    /// <summary>
    /// Process-wide singleton that holds one TcAdsClient per ADS port. Callers share these clients,
    /// so disposing one directly breaks every other user of that port.
    /// </summary>
    public sealed class ClientFactory
    {
        private SerializableDictionary<int, TcAdsClient> clients;

        public static ClientFactory Instance
        {
            get
            {
                return Nested.client;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        private ClientFactory() {
            this.clients = new SerializableDictionary<int, TcAdsClient>();
        }
        /// <summary>
        /// Retrieve a tcAdsClient instance from the factory.
        /// It will create a new instance, or return an existing one
        /// based on port.
        /// </summary>
        /// <param name="serverPort">Ads port of the server</param>
        /// <returns>The client for the given port</returns>
        public TcAdsClient RetrieveClient(int serverPort)
        {
            return RetrieveClient(null, serverPort);
        }

        /// <summary>
        /// Disposes every cached client and empties the cache, so the next retrieve opens new
        /// connections.
        /// </summary>
        public void CloseAllConnections()
        {
            foreach (KeyValuePair<int, TcAdsClient> client in this.clients)
            {
                client.Value.Dispose();
            }

            this.clients.Clear();
        }
        /// <summary>
        /// Without a netID the configured AmsNetId is used, and without that the local router is
        /// used. The cache is keyed by port only, so a second call with a different netID on the
        /// same port returns the first connection.
        /// </summary>
        public TcAdsClient RetrieveClient(AmsNetId netID, int serverPort)
        {
            if (netID == null)
            {
                string content = ConfigurationFile.readString("AmsNetId", null);
                if (!string.IsNullOrEmpty(content))
                {
                    netID = new AmsNetId(content);
                }
            }
            if (this.clients.ContainsKey(serverPort))
                return this.clients[serverPort];

            TcAdsClient client = new TcAdsClient();
            if (netID != null)
                client.Connect(netID, serverPort);
            else
                client.Connect(serverPort);
            // Synchronize is turned off before the client is cached and shared.
            client.Synchronize = false;
            this.clients.Add(serverPort, client);

            // Are we connected to PLC?
            if (serverPort == PortNumbers.Plc_Port_1)
            {
                TwinCAT.Ads.StateInfo state = client.ReadState();
                if (state.AdsState != AdsState.Run)
                {
                    // Put PLC in run mode
                    client.WriteControl(new TwinCAT.Ads.StateInfo(AdsState.Run, state.DeviceState));
                }
            }

            return client;
        }
        /// <summary>
        /// Closes a TcADsClient in this application domain by port. Removes it
        /// from factory.
        /// </summary>
        /// <param name="serverPort">Ads port of the server</param>
        public void CloseClient(int serverPort)
        {
            if (this.clients.ContainsKey(serverPort))
            {
                this.clients[serverPort].Dispose();
                this.clients.Remove(serverPort);
            }
        }

        private class Nested
        {
            static Nested() { }
            internal static readonly ClientFactory client = new ClientFactory();
        }
    }
}
