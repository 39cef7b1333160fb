using Cynerix.iM2.Wireless.Common.Communication;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Enum;

namespace Cynerix.iM2.Wireless.Common.Modules
{
    /// <summary>
    /// Description of WirelessModule.
    /// </summary>
    public interface IOrangeModule : IColorModule
    {
        /// <summary>
        /// Sets the DLL.
        /// </summary>
        /// <param name="enable">Enable the dll.</param>
        /// <param name="thresholdCh0">The threashold for channel 0.</param>
        /// <param name="thresholdCh1">The threashold for channel 1.</param>
        void SetDLL(bool enable, int thresholdCh0, int thresholdCh1);

        /// <summary>
        /// Sets the bath level.
        /// </summary>
        /// <param name="setting">The setting to apply.</param>
        void SetBathLevel(BathLevelSetting setting);

        /// <summary>
        /// Sets the sampling mode.
        /// </summary>
        /// <param name="setting">The setting to apply.</param>
        void SetSamplingMode(SamplingModeSetting setting);
    }
}
