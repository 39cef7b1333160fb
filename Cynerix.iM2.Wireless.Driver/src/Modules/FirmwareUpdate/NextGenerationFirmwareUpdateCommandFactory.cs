/*
 * Builds the firmware-update command objects for one module family using the current, non-obsolete
 * command classes throughout. It follows the same IFirmwareUpdateCommandFactory contract as the
 * factories that return obsolete variants. Each call returns a fresh instance and the factory
 * keeps no state, so one instance can serve any number of updates.
 */
using Cynerix.iM2.Wireless.CommandParser.Command;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.Common;

namespace Cynerix.iM2.Wireless.Driver.Modules.FirmwareUpdate
{
    internal sealed class NextGenerationFirmwareUpdateCommandFactory : IFirmwareUpdateCommandFactory
    {
        #region IFirmwareUpdateCommandFactory Members

        public ProgramFirstCommand GetProgramFirstCommand()
        {
            return new ProgramFirstCommand();
        }

        public ProgramGetResultCommand GetProgramGetResultCommand()
        {
            return new ProgramGetResultCommand();
        }

        public ProgramGetSanityCommand GetProgramGetSanityCommand()
        {
            return new ProgramGetSanityCommand();
        }

        public ProgramHeaderCommand GetProgramHeaderCommand(uint startAddr, uint endAddr, uint expectedChecksum)
        {
            // The address range and checksum are passed through unchanged, with no check here that
            // startAddr comes before endAddr.
            return new ProgramHeaderCommand(startAddr, endAddr, expectedChecksum);
        }

        public ProgramCommand GetProgramCommand(byte blockNr, byte[] data)
        {
            return new ProgramCommand(blockNr, data);
        }

        public SetRunModeCommand GetSetRunModeCommand(RunMode mode)
        {
            return new SetRunModeCommand(mode);
        }

        public ResetCommand GetResetCommand(ResetCommon common)
        {
            return new ResetCommand(common);
        }

        #endregion
    }
}
