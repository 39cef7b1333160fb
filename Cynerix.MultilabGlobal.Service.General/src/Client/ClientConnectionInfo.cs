/*
 * Holds, as a serializable value, when a client connected and the text of its remote connection;
 * both are set only through the constructor.
 */
using System;

namespace Cynerix.MultilabGlobal.Service.General.Client
{
	[Serializable()]
	public class ClientConnectionInfo
	{
		public System.DateTime ConnectedSince { get; private set; }
		public string RemoteConnection { get; private set; }

		public ClientConnectionInfo(DateTime connectedSince, string remoteConnection)
		{
			ConnectedSince = connectedSince;
			RemoteConnection = remoteConnection;
		}

		public override string ToString()
		{
			// In a custom format "/" is the current culture's date separator, so the output may
			// show another separator on machines with a different culture.
			return $"[ ConnectedSince: {ConnectedSince.ToString("dd/MM/yyyy HH:mm")}; RemoteConnection: {RemoteConnection}; ]";
		}
	}
}
