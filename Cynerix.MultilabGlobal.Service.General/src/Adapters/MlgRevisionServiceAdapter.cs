using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceModel;

using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Instrument.State;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.General.Interface;
using Cynerix.MultilabGlobal.Service.General.Aspects.Interception;
using System.Diagnostics.CodeAnalysis;

namespace Cynerix.MultilabGlobal.Service.General.Adapters
{
    /// <summary>
    /// Service contract adapter for <see cref="IMlgRevision"/>.
    /// </summary>
    [SuppressMessage("Microsoft.Interoperability", "CA1400:ClassesVisibleToCOMNeedComVisibleCtor", Justification = "We want the attribute to be visible for WCF."),
     CLSCompliant(false)]
    public class MlgRevisionServiceAdapter : ServiceAdapter, IMlgRevision
    {
        /// <summary>
        /// Default interception options.
        /// </summary>
        private const InterceptionOptions DEFAULT_OPTIONS = InterceptionOptions.WcfExceptionLogging
                                                            | InterceptionOptions.WcfOperationDurationLogging;
        #region Ctors
        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="service">Service that should be gated.</param>
        public MlgRevisionServiceAdapter(IMlgRevision service)
            : this(service, true)
        {
        }

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="service">Service that should be gated.</param>
        /// <param name="controlServiceLifetime">"True" in case the service creator wants to control manually or else "False".</param>
        public MlgRevisionServiceAdapter(IMlgRevision service, bool controlServiceLifetime)
            : base(service, controlServiceLifetime)
        {
        }
        #endregion

        /// <summary>
        /// Getter for typed service.
        /// </summary>
        public IMlgRevision Service
        {
            // As in the other adapters, a stored service that is not an IMlgRevision makes this
            // getter return null, and each member below then throws NullReferenceException.
            // DebuggerStepThrough keeps the debugger out of the getter.
            [DebuggerStepThrough]
            get { return _service as IMlgRevision; }
        }

        #region IMlgRevision members
        /// <summary>
        /// <inheritdoc cref="IMlgRevision.IsVersionCompatible(Version)"/>
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS)]
        public bool IsVersionCompatible(Version clientVersion)
        {
            // The client version is forwarded untouched. A null version reaches the service as is,
            // because no check happens here.
            return Service.IsVersionCompatible(clientVersion);
        }

        /// <summary>
        /// <inheritdoc cref="IMlgRevision.GetLatestClientVersion(MlgClientType)"/>
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS),
         CLSCompliant(false)] //Reason: MlgClientType is allowed but [Flags] in combination with none 32/64 bit int type enumerations causes this "issue".
        public byte[] GetLatestClientVersion(MlgClientType clientType)
        {
            // The byte array is returned as received, with no size check in this adapter.
            return Service.GetLatestClientVersion(clientType);
        }

        /// <summary>
        /// <inheritdoc cref="IMlgRevision.IsServerVersionNewer(Version)"/>
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS)]
        public bool IsServerVersionNewer(Version clientVersion)
        {
            // IsServerVersionNewer and IsServerVersionOlder are separate remote calls, so working
            // out whether the versions are equal from both costs two round trips.
            return Service.IsServerVersionNewer(clientVersion);
        }

        /// <summary>
        /// <inheritdoc cref="IMlgRevision.IsServerVersionOlder(Version)"/>
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS)]
        public bool IsServerVersionOlder(Version clientVersion)
        {
            return Service.IsServerVersionOlder(clientVersion);
        }

        /// <summary>
        /// <inheritdoc cref="IMlgRevision.GetServerVersion()"/>
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS)]
        public Version GetServerVersion()
        {
            return Service.GetServerVersion();
        }

        /// <summary>
        /// <inheritdoc cref="IMlgRevision.GetVersionNumbers()"/>
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS)]
        public List<Utils.PlaceFirmwareVersions.VersionNumber> GetVersionNumbers()
        {
            // The Utils prefix resolves against the enclosing
            // Cynerix.MultilabGlobal.Service.General namespace, not against the Adapters
            // namespace.
            return Service.GetVersionNumbers();
        }

        /// <summary>
        /// <inheritdoc cref="IMlgRevision.GetWirelessDriverVersion()"/>
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS)]
        public string GetWirelessDriverVersion()
        {
            return Service.GetWirelessDriverVersion();
        }

        /// <summary>
        /// <inheritdoc cref="IMlgRevision.GetWindowsVersion()"/>
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS)]
        public string GetWindowsVersion()
        {
            return Service.GetWindowsVersion();
        }

        /// <summary>
        /// <inheritdoc cref="IMlgRevision.GetTwinCatVersion()"/>
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS)]
        public string GetTwinCatVersion()
        {
            return Service.GetTwinCatVersion();
        }

        /// <summary>
        /// <inheritdoc cref="IMlgRevision.GetDatabaseVersion()"/>
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS)]
        public string GetDatabaseVersion()
        {
            return Service.GetDatabaseVersion();
        }

        /// <summary>
        /// <inheritdoc cref="IMlgRevision.GetDataEngineVersion()"/>
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS)]
        public string GetDataEngineVersion()
        {
            return Service.GetDataEngineVersion();
        }

        /// <summary>
        /// <inheritdoc cref="IMlgRevision.GetTCSystemManagerConfigurationVersion()"/>
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS)]
        public string GetTCSystemManagerConfigurationVersion()
        {
            return Service.GetTCSystemManagerConfigurationVersion();
        }

        /// <summary>
        /// <inheritdoc cref="IMlgRevision.GetWiredVersionNumbers()"/>
        /// </summary>
        [RequiresInterception(DEFAULT_OPTIONS)]
        public SerializableDictionary<Places, ushort> GetWiredVersionNumbers()
        {
            // The ushort values make this signature non-CLS-compliant, which the class-level
            // CLSCompliant(false) covers.
            return Service.GetWiredVersionNumbers();
        }

        /// <summary>
        /// <inheritdoc cref="IMlgRevision.IsServiceConnectedToDAQ()"/>
        /// </summary>
        public bool IsServiceConnectedToDAQ()
        {
            // From here to the end of the class, members carry no RequiresInterception attribute.
            // Failures and durations of these calls are therefore not marked for logging, unlike
            // the members above.
            return Service.IsServiceConnectedToDAQ();
        }

        /// <summary>
        /// <inheritdoc cref="IMlgRevision.GetPlaceTypes()"/>
        /// </summary>
        public SerializableDictionary<Places, string> GetPlaceTypes()
        {
            return Service.GetPlaceTypes();
        }

        /// <summary>
        /// <inheritdoc cref="IMlgRevision.GetPLCVersion()"/>
        /// </summary>
        public string GetPLCVersion()
        {
            return Service.GetPLCVersion();
        }

        /// <summary>
        /// <inheritdoc cref="IMlgRevision.GetServerDisplayVersion()"/>
        /// </summary>
        public string GetServerDisplayVersion()
        {
            return Service.GetServerDisplayVersion();
        }

        /// <summary>
        /// <inheritdoc cref="IMlgRevision.GetCurrentInstrumentState()"/>
        /// </summary>
        public InstrumentState GetCurrentInstrumentState()
        {
            return Service.GetCurrentInstrumentState();
        }

        /// <summary>
        /// <inheritdoc cref="IMlgRevision.GetRealTimePLCVersion()"/>
        /// </summary>
        public string GetRealTimePLCVersion()
        {
            return Service.GetRealTimePLCVersion();
        }
        #endregion
    }
}
