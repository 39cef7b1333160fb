using System;
using System.Collections.Generic;
using System.ServiceModel;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Instrument.State;
using Cynerix.MultilabGlobal.Service.General.Interface;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Proxies;
using Cynerix.MultilabGlobal.Service.General.Utils;
using static Cynerix.MultilabGlobal.Service.General.Utils.PlaceFirmwareVersions;

namespace Cynerix.MultilabGlobal.Wpf.Client.Proxies
{
    /// <summary>
    /// Defines the <see cref="MlgRevisionServiceProxy" />
    /// </summary>
    /// <see cref="IMlgRevision" />
    /// <see
    ///     cref="System.ServiceModel.ClientBase{Cynerix.MultilabGlobal.Service.General.Interface.IMlgRevision}" />
    [CLSCompliant(false)]
    public class MlgRevisionServiceProxy : ClientBase<IMlgRevision>, IMlgRevision
    {
        /// <summary>
        /// Shared by every instance and filled lazily on first use, so the configuration lookup for
        /// the revision service runs at most once per process.
        /// </summary>
        private static EndpointAddress EndPointAddress;

        /// <summary>
        ///     Initializes a new instance of the
        ///     <see cref="MlgRevisionServiceProxy" /> class.
        /// </summary>
        /// <param name="probe">The probe<see cref="bool" /></param>
        public MlgRevisionServiceProxy(bool probe = true)
        {
            // When probe is false, the endpoint address is left as ClientBase read it from the
            // application configuration.
            if (probe)
            {
                var mlgClientType = Utils.GetMlgClientTypeFromConfiguration();
                switch (mlgClientType)
                {
                    // Local and Viewer clients skip the override and keep the address from the
                    // endpoint configuration.
                    case MlgClientType.Local:
                    case MlgClientType.Viewer:
                        break;
                    default:
                        EndpointAddress eldValue = null;
                        // Locking on the type guards the lazy initialisation so concurrent
                        // constructors cannot both build the address; the lock is process-wide,
                        // and any other code locking on this type contends with it.
                        lock (typeof(MlgRevisionServiceProxy))
                        {
                            // Only the first caller resolves the address; later callers reuse the
                            // cached one, so a configuration change is not picked up until the
                            // process restarts.
                            if (EndPointAddress == null)
                            {
                                EndPointAddress = new EndpointAddress(
                                    ProxyEndpointsConfiguration.GetEndpointAddress(
                                        ProxyEndpointsConfiguration.ServiceName
                                            .RevisionService));
                            }

                            // Copied to a local inside the lock so the assignment to the endpoint
                            // below runs without holding it.
                            eldValue = EndPointAddress;
                        }

                        // The address must be set before Channel is first used, because the
                        // channel is created with whatever address the endpoint holds at that
                        // moment.
                        Endpoint.Address = eldValue;

                        break;
                }
            }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="MlgRevisionServiceProxy"/> class.
        /// </summary>
        /// <param name="endpointConfigurationName">Name of the endpoint configuration.</param>
        /// <param name="remoteAddress">The remote address.</param>
        public MlgRevisionServiceProxy(string endpointConfigurationName, EndpointAddress remoteAddress) :
            base(endpointConfigurationName, remoteAddress)
        {
        }

        /// <summary>
        /// Is version compatible.
        /// </summary>
        /// <param name="clientVersion">Client version.</param>
        /// <returns><c>true</c> if is version compatible; otherwise, <c>false</c>.</returns>
        public bool IsVersionCompatible(Version clientVersion)
        {
            // Each call goes straight to the service channel. Communication and fault exceptions
            // reach the caller unchanged, and a faulted proxy cannot be reused.
            return Channel.IsVersionCompatible(clientVersion);
        }

        /// <summary>
        /// Gets latest client version.
        /// </summary>
        /// <param name="clientType">Type of the client.</param>
        /// <returns>System.Byte[].</returns>
        [CLSCompliant(false)]
        public byte[] GetLatestClientVersion(MlgClientType clientType)
        {
            // The installer download can take longer than an ordinary call, so the send timeout is
            // raised first. This changes the binding of this proxy's endpoint, so every later call
            // made through this instance also gets the longer timeout. Setting it after the
            // channel already exists may have no effect.
            Endpoint.Binding.SendTimeout = WcfConstants.OperationTimeoutDownloadMsi;
            // Returns the installer for the given client type as a single byte array, held
            // entirely in memory.
            return Channel.GetLatestClientVersion(clientType);
        }
        /// <summary>
        /// Determines whether [is server version newer] [the specified client version].
        /// </summary>
        /// <param name="clientVersion">Client version.</param>
        /// <returns><c>true</c> if [is server version newer] [the specified client version]; otherwise, <c>false</c>.</returns>
        public bool IsServerVersionNewer(Version clientVersion)
        {
            return Channel.IsServerVersionNewer(clientVersion);
        }
        /// <summary>
        /// Determines whether [is server version older] [the specified client version].
        /// </summary>
        /// <param name="clientVersion">Client version.</param>
        /// <returns><c>true</c> if [is server version older] [the specified client version]; otherwise, <c>false</c>.</returns>
        public bool IsServerVersionOlder(Version clientVersion)
        {
            return Channel.IsServerVersionOlder(clientVersion);
        }
        /// <summary>
        /// Gets the server version.
        /// </summary>
        /// <returns>System.Version.</returns>
        public Version GetServerVersion()
        {
            return Channel.GetServerVersion();
        }
        /// <summary>
        /// Gets the version numbers.
        /// </summary>
        /// <returns>List&lt;VersionNumber&gt;.</returns>
        public List<VersionNumber> GetVersionNumbers()
        {
            return Channel.GetVersionNumbers();
        }
        /// <summary>
        /// Gets the wireless driver version.
        /// </summary>
        /// <returns>System.String.</returns>
        public string GetWirelessDriverVersion()
        {
            return Channel.GetWirelessDriverVersion();
        }
        /// <summary>
        /// Gets the windows version.
        /// </summary>
        /// <returns>System.String.</returns>
        public string GetWindowsVersion()
        {
            return Channel.GetWindowsVersion();
        }
        /// <summary>
        /// Gets the twin cat version.
        /// </summary>
        /// <returns>System.String.</returns>
        public string GetTwinCatVersion()
        {
            return Channel.GetTwinCatVersion();
        }

        /// <summary>
        /// Gets the database version.
        /// </summary>
        /// <returns>System.String.</returns>
        public string GetDatabaseVersion()
        {
            return Channel.GetDatabaseVersion();
        }

        /// <summary>
        /// Gets the data engine version.
        /// </summary>
        /// <returns>System.String.</returns>
        public string GetDataEngineVersion()
        {
            return Channel.GetDataEngineVersion();
        }
        /// <summary>
        /// Gets the TC system manager configuration version.
        /// </summary>
        /// <returns>System.String.</returns>
        public string GetTCSystemManagerConfigurationVersion()
        {
            return Channel.GetTCSystemManagerConfigurationVersion();
        }
        /// <summary>
        /// Gets the wired version numbers.
        /// </summary>
        /// <returns>SerializableDictionary&lt;Places, System.UInt16&gt;.</returns>
        public SerializableDictionary<Places, ushort> GetWiredVersionNumbers()
        {
            // Keyed by place; each value is a 16-bit version number, so values range from 0 to
            // 65535.
            return Channel.GetWiredVersionNumbers();
        }
        /// <summary>
        /// Determines whether [is service connected to daq].
        /// </summary>
        /// <returns><c>true</c> if [is service connected to daq]; otherwise, <c>false</c>.</returns>
        public bool IsServiceConnectedToDAQ()
        {
            return Channel.IsServiceConnectedToDAQ();
        }
        /// <summary>
        /// Gets the type of the place.
        /// </summary>
        /// <returns>SerializableDictionary&lt;Places, System.String&gt;.</returns>
        public SerializableDictionary<Places, string> GetPlaceTypes()
        {
            return Channel.GetPlaceTypes();
        }

        /// <summary>
        /// Gets the PLC version.
        /// </summary>
        /// <returns>System.String.</returns>
        public string GetPLCVersion()
        {
            return Channel.GetPLCVersion();
        }

        /// <summary>
        /// Gets the server display version.
        /// </summary>
        /// <returns>System.String.</returns>
        public string GetServerDisplayVersion()
        {
            return Channel.GetServerDisplayVersion();
        }

        /// <summary>
        /// Gets the current instrument state.
        /// </summary>
        /// <returns>InstrumentState.</returns>
        public InstrumentState GetCurrentInstrumentState()
        {
            return Channel.GetCurrentInstrumentState();
        }

        /// <summary>
        /// Gets the real time plc version.
        /// </summary>
        /// <returns>System.String.</returns>
        public string GetRealTimePLCVersion()
        {
            return Channel.GetRealTimePLCVersion();
        }
    }
}
