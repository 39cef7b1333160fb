using Cynerix.iM2.Wireless.CommandParser.Command.Base;

namespace Cynerix.iM2.Wireless.CommandParser.Command.Obsolete
{
    /// <summary>
    /// This command will define the checksum of the full program and the address bounds within the module memory
    /// </summary>
    public class ProgramHeaderObsoleteCommand : ProgramHeaderCommand
    {
        /// <summary>Initializes a new instance of the <see cref="ProgramHeaderObsoleteCommand"/> class.</summary>
        /// <param name="startAddr">The start addr.</param>
        /// <param name="endAddr">The end addr.</param>
        /// <param name="expectedChecksum">The expected checksum.</param>
        public ProgramHeaderObsoleteCommand(uint startAddr, uint endAddr, uint expectedChecksum) : base(startAddr, endAddr, expectedChecksum)
        {
            // Same payload as the base header command, but sent without a sequence number for
            // modules that expect the older framing.
            DisableSequenceNumber();
        }
    }
}
