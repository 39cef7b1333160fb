using Cynerix.iM2.Wireless.CommandParser.Exceptions;

namespace Cynerix.iM2.Wireless.CommandParser.Command.Obsolete
{
    /// <summary>
    /// Check if the program is ready to boot
    /// </summary>
    public class ProgramGetSanityObsoleteCommand : ProgramGetSanityCommand
    {
        /// <summary>Initializes a new instance of the <see cref="ProgramGetSanityObsoleteCommand"/> class.</summary>
        public ProgramGetSanityObsoleteCommand() : base()
        {
            // Sanity check sent without a sequence number.
            DisableSequenceNumber();
        }
    }
}
