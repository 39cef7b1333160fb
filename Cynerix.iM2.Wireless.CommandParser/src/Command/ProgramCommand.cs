/*
 * Sends one block of program data and returns the first byte of the reply. The request is 65
 * bytes: the block number followed by exactly 64 data bytes.
 */
using System;
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Utils;
using Cynerix.iM2.Wireless.CommandParser.Exceptions;
using Cynerix.iM2.Wireless.CommandParser.Interfaces;

namespace Cynerix.iM2.Wireless.CommandParser.Command
{
  public class ProgramCommand : WirelessCommand, IParser<byte>
  {
    public ProgramCommand(byte blockNr, byte[] data) : base(CommandCode.Program)
    {
      if (data == null)
      {
        throw new ArgumentNullException(this.GetType().Name);
      }

      // Any length other than 64 throws ArgumentException, so a shorter final block has to be
      // padded by the caller. Both argument exceptions carry only the type name.
      if (data.Length != 64)
      {
        throw new ArgumentException(this.GetType().Name);
      }

      Request.Data = ByteArray.Create(ByteArray.ToArray(blockNr), data);
    }

    public byte Parse()
    {
      // A null or empty reply raises ResponseException here instead of an index error.
      if (this.Response.Data == null || this.Response.Data.Length < 1)
      {
        throw new ResponseException(this.GetType().Name);
      }

      return this.Response.Data[0];
    }
  }
}
