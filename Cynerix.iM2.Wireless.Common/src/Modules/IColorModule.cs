using System;

using Cynerix.iM2.Wireless.Common.Communication;
using Cynerix.iM2.Wireless.CommandParser.Argument;

namespace Cynerix.iM2.Wireless.Common.Modules
{
    /// <summary>
    /// Description of WirelessModule.
    /// </summary>
    public interface IColorModule : IDipModule
    {
        /// <summary>
        /// Sets the gains for the module.
        /// There can be maximum two gains per channel.
        /// 
        /// A gain consists of the type of the gain and the power level.
        /// The first defines whether it is a high or low gain and the power level
        /// whether it is led or laser.
        ///
        /// The following example defines a high laser and a low led gain:
        /// new Gain(GainValue.HighGain, PowerValue.LedLevel),
        /// new Gain(GainValue.LowGain, PowerValue.LaserLevel)
        /// </summary>
        /// <param name="gains">The gains to be applied.</param>
        void SetGain(params Gain[] gains);

        /// <summary>
        /// Sets the burnouts for this module.
        /// There can be maximum two burnouts per channel.
        /// 
        /// The following examples shows the usage of gain:
        /// new Burnout(0, 3), // channel 0, 3 counts
        /// new Burnout(0, 6), // channel 0, 6 counts
        /// new Burnout(1, 3), // channel 1, 3 counts
        /// new Burnout(1, 6)  // channel 1, 6 counts
        /// </summary>
        /// <param name="burnouts">The burnouts to be applied.</param>
        void SetBurnout(params Burnout[] burnouts);

        /// <summary>
        /// Performs lance check.
        /// </summary>
        /// <param name="primaryChannelNumber">The primary channel number.</param>
        /// <param name="timeout">The timeout.</param>
        /// <returns></returns>
        LanceQuality PerformLanceCheck(byte primaryChannelNumber, TimeSpan timeout);
    }
}
