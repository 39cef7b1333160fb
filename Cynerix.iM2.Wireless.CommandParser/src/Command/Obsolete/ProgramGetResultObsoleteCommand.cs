namespace Cynerix.iM2.Wireless.CommandParser.Command.Obsolete
{
    /// <summary>
    /// Command to read the Program Result. 1 = Program finished, 0 = pending
    /// </summary>
    public class ProgramGetResultObsoleteCommand : ProgramGetResultCommand 
    {
        /// <summary>Initializes a new instance of the <see cref="ProgramGetResultObsoleteCommand"/> class.</summary>
        public ProgramGetResultObsoleteCommand() : base()
        {
            // Reads the result like the base command, without a sequence number.
            DisableSequenceNumber();
        }
    }
}
