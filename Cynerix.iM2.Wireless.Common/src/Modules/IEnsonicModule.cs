using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.iM2.Wireless.CommandParser.Enum;

namespace Cynerix.iM2.Wireless.Common.Modules
{
    /// <summary>
    /// Represents an EnSonic module.
    /// </summary>
    public interface IEnSonicModule : IDipModule
    {
        /// <summary>
        /// Reads debug register from sensor to AIP
        /// </summary>
        /// <param name="subcommand">Which register to read</param>
        /// <returns>The register contents</returns>
        uint GetSensorStatus(SensorStatusSubcommand subcommand);

        /// <summary>
        /// Puts the module in debug mode
        /// </summary>
        void SetRunModeToDebug();

        /// <summary>
        /// Set the gain for the ultrasonic channel
        /// </summary>
        /// <param name="memory">Apply change in volatile or nonvolatile memory</param>
        /// <param name="gain">Which gain to apply</param>
        /// <param name="shortPole">If its a short pole and saturation gain should be applied</param>
        void SetUsGain(Memory memory, UsGain gain, bool shortPole);

        /// <summary>
        /// Gets ultrasonics gain
        /// </summary>
        /// <returns></returns>
        UltrasonicGains GetUsGain();
    }
}
