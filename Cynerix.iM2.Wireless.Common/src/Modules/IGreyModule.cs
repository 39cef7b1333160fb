using Cynerix.iM2.Wireless.CommandParser.Argument;

namespace Cynerix.iM2.Wireless.Common.Modules
{
    /// <summary>
    /// Description of WirelessModule.
    /// </summary>
    public interface IGreyModule : IColorModule
    {
        /// <summary>
        /// Sets the input mode.
        /// </summary>
        /// <param name="output">The input mode to be set.</param>
        void SetOutput(Output output);

        /// <summary>
        /// Gets the counts, temperature and output.
        /// </summary>
        /// <returns>The current output.</returns>
        Output GetOutput();

        ///<summary>
        /// Sends a probe removal acknowledgement to the module that caused the event.
        ///</summary>
        void ProbeRemovalAck();
    }
}
