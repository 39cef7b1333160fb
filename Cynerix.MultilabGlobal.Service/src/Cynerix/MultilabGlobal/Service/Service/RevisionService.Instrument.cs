using Cynerix.MultilabGlobal.Service.General.Instrument.State;
using Cynerix.MultilabGlobal.Service.Instrument;
using MlgInstrument = Cynerix.MultilabGlobal.Service.Instrument.Instrument.Instrument;

namespace Cynerix.MultilabGlobal.Service.Service
{
	/// <summary>
	///     The revision operations that ask the instrument (032).
	/// </summary>
	public partial class RevisionService
	{
		/// <summary>
		/// Both members read shared singletons at the moment of the call; the value can change
		/// right after it returns.
		/// </summary>
		public bool IsServiceConnectedToDAQ() => MlgInstrument.Instance.IsConnectedToDAQ;

		public InstrumentState GetCurrentInstrumentState() => InstrumentStateManager.Instance.CurrentInstrumentState;
	}
}
