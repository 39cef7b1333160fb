/*
 * Builds the firmware-update command objects for one module family, returning an obsolete variant
 * for every step, run mode included. Each call creates a new command, and the factory keeps no
 * state between calls.
 */
using Cynerix.iM2.Wireless.CommandParser.Command;
using Cynerix.iM2.Wireless.CommandParser.Command.Obsolete;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.Common;

namespace Cynerix.iM2.Wireless.Driver.Modules.FirmwareUpdate
{
    internal sealed class WirelessSteelFirmwareUpdateCommandFactory : IFirmwareUpdateCommandFactory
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
            // No check of blockNr or data happens here; both reach the command constructor as
            // given.
            return new ProgramObsoleteCommand(blockNr, data);
        }

        public SetRunModeCommand GetSetRunModeCommand(RunMode mode)
        {
            // This step differs from the grey module factory, which sends the current
            // SetRunModeCommand here.
            return new SetRunModeObsoleteCommand(mode);
        }

        public ResetCommand GetResetCommand(ResetCommon common)
        {
            return new ResetCommandObsolete(common);
        }

        #endregion
    }
}
