/*
 * Exception raised when an access-point setting cannot be read, written or confirmed; its
 * constructors follow the usual message, inner-exception and serialization pattern.
 */
using System;
using System.Runtime.Serialization;

namespace Cynerix.iM2.Wireless.Common
{
	[Serializable]
	public class WirelessDriverException : Exception
	{
		public WirelessDriverException()
		{
		}

		public WirelessDriverException(string message)
			: base(message)
		{
		}

		public WirelessDriverException(string message, Exception inner)
			: base(message, inner)
		{
		}

		protected WirelessDriverException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
