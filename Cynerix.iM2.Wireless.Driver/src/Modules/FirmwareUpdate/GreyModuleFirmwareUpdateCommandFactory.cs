/*
 * Builds the command objects a firmware update needs for one module family, returning obsolete
 * variants for the first, header, data, sanity, result and reset steps behind the shared base
 * command types. Each call creates a new command, so nothing is shared between calls.
 */
using Cynerix.iM2.Wireless.CommandParser.Command;
using Cynerix.iM2.Wireless.CommandParser.Command.Obsolete;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.Common;

namespace Cynerix.iM2.Wireless.Driver.Modules.FirmwareUpdate
{
    internal sealed class GreyModuleFirmwareUpdateCommandFactory : IFirmwareUpdateCommandFactory
    {
        #region IFirmwareUpdateCommandFactory Members

        public ProgramFirstCommand GetProgramFirstCommand()
        {
            return new ProgramFirstObsoleteCommand();
        }

        public ProgramGetResultCommand GetProgramGetResultCommand()
        {
            return new ProgramGetResultObsoleteCommand();
        }

        public ProgramGetSanityCommand GetProgramGetSanityCommand()
        {
            return new ProgramGetSanityObsoleteCommand();
        }

        public ProgramHeaderCommand GetProgramHeaderCommand(uint startAddr, uint endAddr, uint expectedChecksum)
        {
            return new ProgramHeaderObsoleteCommand(startAddr, endAddr, expectedChecksum);
        }

        public ProgramCommand GetProgramCommand(byte blockNr, byte[] data)
        {
            // blockNr and data go straight to the constructor without any checks here.
            return new ProgramObsoleteCommand(blockNr, data);
        }

        public SetRunModeCommand GetSetRunModeCommand(RunMode mode)
        {
            // Unlike the other steps in this factory, run mode uses the current SetRunModeCommand
            // rather than an obsolete variant.
            return new SetRunModeCommand(mode);
        }

        public ResetCommand GetResetCommand(ResetCommon common)
        {
            return new ResetCommandObsolete(common);
        }

        #endregion
    }
}
