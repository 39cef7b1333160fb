using Cynerix.iM2.Wireless.CommandParser.Enum;

namespace Cynerix.iM2.Wireless.CommandParser.Command.Obsolete
{
    /// <summary>
    /// Changes the run mode and acknowledges
    /// </summary>
    public class SetRunModeObsoleteCommand : SetRunModeCommand
    {
        /// <summary>Initializes a new instance of the <see cref="SetRunModeObsoleteCommand"/> class.</summary>
        /// <param name="mode">The mode.</param>
        public SetRunModeObsoleteCommand(RunMode mode) : base(mode)
        {
            // Same run mode payload as the base class, sent without a sequence number.
            DisableSequenceNumber();
        }
    }
}
