using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Fault;
using Cynerix.MultilabGlobal.Service.General.Instrument.State;
using Cynerix.MultilabGlobal.Service.General.Place;
using static Cynerix.MultilabGlobal.Service.General.Utils.PlaceFirmwareVersions;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace Cynerix.MultilabGlobal.Service.General.Interface
{
	/// <summary>
	/// Contract for version and compatibility queries: client and server versions, component and
	/// firmware versions, and the instrument state. All operations are request-reply and report
	/// errors as a ServiceFault. Clients typically call IsVersionCompatible first. If it returns
	/// false, they can call GetLatestClientVersion to download the installer bytes.
	/// IsServerVersionNewer and IsServerVersionOlder both compare the server version against the
	/// given client version. When the two versions are equal, both of them return false.
	/// </summary>
	[ServiceContract(Namespace = ("urn:cynerix:draritor:multilab-global:schemas:contract"))]
	[CLSCompliant(false)]
	public interface IMlgRevision
	{
		/// <summary>
		/// Checks if the client software is compatible with the server software.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		bool IsVersionCompatible(Version clientVersion);

		/// <summary>
		/// Retrieve the latest version of a client. This is also called update installer
		/// or setup because it changes the program's files on the local hard disk.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		[CLSCompliant(false)]
		byte[] GetLatestClientVersion(MlgClientType clientType);

		/// <summary>
		/// Checks for newer <see cref="MlgClientType"/> versions and returns true if service version is newer than client version.
		/// </summary>
		/// <param name="clientVersion">Client version.</param>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		bool IsServerVersionNewer(Version clientVersion);

		/// <summary>
		/// Checks for newer <see cref="MlgClientType"/> versions and returns true if service version is older than client version.
		/// </summary>
		/// <param name="clientVersion">Client version.</param>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		bool IsServerVersionOlder(Version clientVersion);

		/// <summary>
		/// Returns the service version as a Version object, which clients can compare numerically.
		/// GetServerDisplayVersion returns a string intended for display instead.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		Version GetServerVersion();

		/// <summary>
		/// Returns the display version of the service.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		string GetServerDisplayVersion();

		/// <summary>
		/// Returns a list of version numbers collected from several components, as VersionNumber
		/// entries.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		List<VersionNumber> GetVersionNumbers();

		/// <summary>
		/// Gets the types of the places installed on the instrument.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		SerializableDictionary<Places, String> GetPlaceTypes();

		/// <summary>
		/// Gets the version of the wireless driver.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		string GetWirelessDriverVersion();

		/// <summary>
		/// Gets the Windows version of the PC gateway
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		string GetWindowsVersion();

		/// <summary>
		/// Gets the current TwinCat version of the PC gateway
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		string GetTwinCatVersion();

		/// <summary>
		/// If database is updated to a higher version the logic of the communication to the database changes.
		/// So the version of the database must be communicated to all important software.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		string GetDatabaseVersion();

		/// <summary>
		/// Gets the current data-engine version of the PC gateway
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		string GetDataEngineVersion();

		/// <summary>
		/// Gets the current TCSystemManagerConfiguration version
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		string GetTCSystemManagerConfigurationVersion();

		/// <summary>
		/// Gets the current PLC version.
		/// </summary>
		/// <returns>Current PLC version.</returns>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		string GetPLCVersion();

		/// <summary>
		/// Gets the version number of real-time mathematics
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		string GetRealTimePLCVersion();

		/// <summary>
		/// Gets the versions Numbers of the place software
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		SerializableDictionary<Place.Places, UInt16> GetWiredVersionNumbers();

		/// <summary>
		/// Method to check if system is running or not
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		bool IsServiceConnectedToDAQ();

		/// <summary>
		/// Returns the current InstrumentState. The numeric values of that enum are not in
		/// declaration order, so clients should compare by member and not by ordinal position.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		InstrumentState GetCurrentInstrumentState();
	}
}
