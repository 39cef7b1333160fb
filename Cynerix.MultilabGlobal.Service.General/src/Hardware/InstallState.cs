using System;

namespace Cynerix.MultilabGlobal.Service.General.Hardware
{
	/// <summary>
	/// Specifies whether or not the instrument is installed.
	/// </summary>
	[Serializable]
	public enum InstallState
	{
		/// <summary>
		/// No state was specified.
		/// </summary>
		Unspecified,

		/// <summary>
		/// The instrument is not installed/configured.
		/// </summary>
		NotInstalled,

		/// <summary>
		/// The instrument is installed and configured.
		/// </summary>
		Installed,
		IncorrectlyInstalled
	}
}
