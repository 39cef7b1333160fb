namespace Cynerix.MultilabGlobal.Service.General.Instrument.State
{
	/// <summary>
	/// Represents the current state of the instrument.
	/// </summary>
	public enum InstrumentState
	{
		/// <summary>
		/// Normal mode without manual control. Normal measurement operation.
		/// </summary>
		Normal = 0,

		/// <summary>
		/// Manual control via application. Normal measurement operation impossible.
		/// </summary>
		SemiManualControl = 3,

		/// <summary>
		/// Manual control via application. The numeric values are not in declaration order:
		/// ManualControl is 1 while SemiManualControl is 3.
		/// </summary>
		ManualControl = 1,

		/// <summary>
		/// Automatic loop over all measurements.
		/// </summary>
		ExternalControl = 2,

		/// <summary>
		/// Reset of the instrument; like Normal it needs no probe check.
		/// </summary>
		Reset = 4
	}
}
