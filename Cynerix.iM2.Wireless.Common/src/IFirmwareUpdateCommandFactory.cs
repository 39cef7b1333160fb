/*
 * Declares factory methods that each return one typed command object for updating a module's
 * firmware, so implementers decide how each command is built.
 */
using Cynerix.iM2.Wireless.CommandParser.Command;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using System;

namespace Cynerix.iM2.Wireless.Common
{
    /// <summary>
    /// Creates the commands used to update the firmware of a module.
    /// </summary>
    public interface IFirmwareUpdateCommandFactory
    {
        ProgramFirstCommand GetProgramFirstCommand();

        ProgramGetResultCommand GetProgramGetResultCommand();

        ProgramGetSanityCommand GetProgramGetSanityCommand();

        /// <summary>
        /// The start address, end address and expected checksum are all unsigned 32-bit values.
        /// </summary>
        ProgramHeaderCommand GetProgramHeaderCommand(UInt32 startAddr, UInt32 endAddr, UInt32 expectedChecksum);

        /// <summary>
        /// The block number is a byte, so callers can pass only values from 0 to 255.
        /// </summary>
        ProgramCommand GetProgramCommand(byte blockNr, byte[] data);

        SetRunModeCommand GetSetRunModeCommand(RunMode mode);

        ResetCommand GetResetCommand(ResetCommon common);
    }
}
