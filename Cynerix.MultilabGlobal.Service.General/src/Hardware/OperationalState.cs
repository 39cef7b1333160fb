using System;

namespace Cynerix.MultilabGlobal.Service.General.Hardware
{
	/// <summary>
	/// Specifies whether or not a hardware component is ready for operation.
	/// </summary>
	[Serializable]
	public enum OperationalState
	{
		/// <summary>
		/// No state was specified.
		/// </summary>
		Unspecified = 0,

		/// <summary>
		/// The component is operational.
		/// </summary>
		Operational = 1,

		/// <summary>
		/// The component is not operational.
		/// </summary>
		NotOperational = 2,

		/// <summary>
		/// The component has an incompatible version.
		/// </summary>
		IncompatibleVersion = 3,

		/// <summary>
		/// The component setup is not finalized.
		/// </summary>
		NotFinalized = 4,

		/// <summary>
		/// The TwinCat network driver is not installed.
		/// </summary>
		TwinCatNetDriverNotInstalled = 5,

		/// <summary>
		/// The configuration file is missing.
		/// </summary>
		MissingConfigurationFile = 6,

		/// <summary>
		/// The configuration file is corrupted.
		/// </summary>
		CorruptedConfigurationFile = 7,
		Warning = 8,
		RestartRequired = 9,
		NotSupported = 10
	}
}
