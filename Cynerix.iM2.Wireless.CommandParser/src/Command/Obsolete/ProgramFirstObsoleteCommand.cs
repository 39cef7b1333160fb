namespace Cynerix.iM2.Wireless.CommandParser.Command.Obsolete
{
    /// <summary>
    /// Program a Wireless mote with the new First Level Bootloader
    /// </summary>
    public class ProgramFirstObsoleteCommand : ProgramFirstCommand
    {
        /// <summary>Initializes a new instance of the <see cref="ProgramFirstObsoleteCommand"/> class.</summary>
        public ProgramFirstObsoleteCommand() : base()
        {
            // Sent without a sequence number for the older protocol.
            DisableSequenceNumber();
        }
    }
}
