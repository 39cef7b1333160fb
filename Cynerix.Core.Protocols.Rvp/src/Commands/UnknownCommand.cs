/*
 * Reads a length-prefixed frame, where the second byte gives the payload length, keeps the payload
 * bytes and logs them as hex.
 */
using System;
namespace Cynerix.Core.Protocols.Rvp.Commands
{
	internal class UnknownCommand : IRvpDeserializableCommand, ILoggableCommand
	{
		public byte[] CommandData
		{
			get;
			private set;
		}

		internal UnknownCommand()
		{
		}

		bool IRvpDeserializableCommand.CanAccept(byte[] networkBytes)
		{
			if (networkBytes.Length < 2)
			{
				return false;
			}
			byte b = networkBytes[1];
			// Example: a 5-byte buffer whose second byte is 3 passes (5 ≥ 2 + 3); a 4-byte one
			// waits for more data.
			return networkBytes.Length >= 2 + b;
		}

		ushort IRvpDeserializableCommand.Accept(byte[] networkBytes)
		{
			// Relies on CanAccept having returned true; the first byte is skipped and not kept,
			// and the return value counts it among the bytes consumed.
			byte b = networkBytes[1];
			CommandData = new byte[b];
			Buffer.BlockCopy(networkBytes, 2, CommandData, 0, b);
			return (ushort)(2 + b);
		}

		public string RetrievePayloadInformation()
		{
			return GetType().Name + " -> payload:0x" + BitConverter.ToString(CommandData);
		}
	}
}
