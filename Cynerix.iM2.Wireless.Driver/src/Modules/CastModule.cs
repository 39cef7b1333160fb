/*
 * Represents a CAST module that stores a parameter set and hands pairing, unpairing, retrieval and
 * module-parameter reads and writes to its current state object. The base class builds that state
 * object from the CAST state factory passed in the constructor. Every operation except Unpair sets
 * Parameters before it delegates.
 */
using System;
using Cynerix.iM2.Wireless.Common;
using Cynerix.iM2.Wireless.Common.Modules;
using Cynerix.iM2.Wireless.Common.Parameters;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.Driver.Modules.FirmwareUpdate;
using Cynerix.iM2.Wireless.Driver.Modules.State;
using Cynerix.iM2.Wireless.Driver.Modules.State.CastModuleState;

namespace Cynerix.iM2.Wireless.Driver.Modules
{
    /// <summary>
    /// Processes all commands targeted to the CAST module.
    /// </summary>
    internal class CastModule : Module, ICastModule, IModule
    {
        public string UserID { get; private set; }
        public CastModuleParameters Parameters { get; private set; }
        
        public override ProductIdentifier ProductId { get { return ProductIdentifier.CastModule; } }

		public override int NumberOfSupportedChannels { get { return 1; } }

        public bool IsLost { get; set; }

	    /// <summary>
	    /// Uses as, so this is null whenever the current State does not implement ICastModuleState,
	    /// and each delegating method below dereferences it.
	    /// </summary>
	    private ICastModuleState CastModuleState { get { return State as ICastModuleState;} }
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="mac">The MAC of the module.</param>
        /// <param name="userID">The custom ID of the module.</param>
        /// <param name="isLost">If true the module is considered lost</param>
        /// <param name="driver">The driver to which this module belongs.</param>
        public CastModule(uint mac, string userID, bool isLost, WirelessDriver driver)
			: base(mac, driver, new CastModuleStateFactory(), new NextGenerationFirmwareUpdateCommandFactory())
        {
            WirelessLogger.LogMessage(String.Format("CastModule {0:X} object created.", mac));
            
            UserID = userID;
            IsLost = isLost;
        }

	    public void Pair(byte panId, CastModuleParameters parameters, VolatileParameter vp)
	    {
	        // Parameters is assigned before the state call, so it stays updated even if pairing
	        // then throws.
	        Parameters = parameters;

            CastModuleState.Pair(panId, vp);
	    }

        public void Unpair()
        {
            CastModuleState.Unpair();
        }

	    public void Retrieve(CastModuleParameters parameters)
	    {
	        Parameters = parameters;

			CastModuleState.Retrieve();
	    }

        public void SetModuleParameters(ushort userID, NonVolatileParameter nvp)
        {
            // Replaces any earlier parameter set with fixed values instead of caller-supplied
            // ones; the ushort userID goes only to the state and leaves the UserID string
            // unchanged.
            Parameters = new CastModuleParameters(30000.0, 2000);
            CastModuleState.SetModuleParameters(userID, nvp);
        }

       public NonVolatileParameter GetModuleParameters()
        {
            // A read also resets Parameters to the same fixed values before querying the state.
            Parameters = new CastModuleParameters(30000.0, 2000);
            return CastModuleState.GetModuleParameters();
        
        }
	}
}
