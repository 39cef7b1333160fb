using System;
using System.Linq;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.Common;
using Cynerix.iM2.Wireless.Common.Modules;

namespace Cynerix.iM2.Wireless.Driver.Modules
{
    /// <summary>
    /// Processes all commands targeted to any BLUE module.
    /// </summary>
	internal class BlueModule : DipModule, IBlueModule, IColorModule, IDipModule, IModule
	{
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="mac">The modules MAC.</param>
        /// <param name="driver">The driver to which this module belongs.</param>
        public BlueModule(uint mac, WirelessDriver driver)
			: base(mac, driver)
		{
		}

		/// <summary>
		/// Input resistance in ohms reported for this model, the same value the EnSonic and Grey
		/// modules return.
		/// </summary>
		public override double InternalResistance { get { return 374000.0; } }

		/// <summary>
		/// Single-channel model, which is why the gain and burnout setters only allow channel 0.
		/// </summary>
		public override int NumberOfSupportedChannels { get { return 1; } }

        public override ProductIdentifier ProductId { get { return ProductIdentifier.BlueModule; } }

	    /// <summary>
	    /// Provides access to the configuration of the gains.
	    /// </summary>
	    /// <param name="gains">A collection of gains for the different channels.</param>
	    public override void SetGain(params Gain[] gains)
	    {
            // Exactly one entry is accepted, and it must address channel 0. An empty array or a
            // second channel is rejected before anything reaches the base class.
            if (gains.Count() != 1 || gains[0].ChannelNumber != 0)
            {
				throw new WirelessDriverException("Blue module can only configure the gain for 1 channel (channel number 0).");
            }
            base.SetGain(gains);
	    }

        /// <summary>
        /// Provides access to the configuration of the burnout-function.
        /// </summary>
        /// <param name="burnouts">A collection of enumarables for the different channels.</param>
        public override void SetBurnout(params Burnout[] burnouts)
        {
            // Same rule as for gains: only a single burnout entry for channel 0 is passed on, and
            // any other count or channel number throws.
            if (burnouts.Count() != 1 || burnouts[0].ChannelNumber != 0)
            {
                throw new WirelessDriverException("Blue module can only configure the burnout for 1 channel (channel number 0).");
            }
            base.SetBurnout(burnouts);
        }

	}
}
