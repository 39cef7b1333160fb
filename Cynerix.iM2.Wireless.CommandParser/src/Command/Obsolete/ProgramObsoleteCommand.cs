using Cynerix.iM2.Wireless.CommandParser.Command.Base;

namespace Cynerix.iM2.Wireless.CommandParser.Command.Obsolete
{
    /// <summary>
    /// the program command containing the block number and the data itself
    /// </summary>
    public class ProgramObsoleteCommand : ProgramCommand
    {
        /// <summary>Initializes a new instance of the <see cref="ProgramObsoleteCommand"/> class.</summary>
        /// <param name="blockNr">the block number to be programmed</param>
        /// <param name="data">the block data. The last block may contain 0x00 bytes in addition to the Programming File to
        /// ensure a size of 128 bytes.</param>
        public ProgramObsoleteCommand(byte blockNr, byte[] data) : base(blockNr, data)
        {
            // The block layout is inherited unchanged; only the sequence number is switched off
            // for the older protocol.
            DisableSequenceNumber();
        }
    }
}
