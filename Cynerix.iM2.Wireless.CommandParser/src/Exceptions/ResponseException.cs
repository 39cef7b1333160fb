/*
 * Exception raised when a device reply is unusable, such as the empty reply ProgramCommand
 * rejects. The protected constructor supports the serialization that the Serializable attribute
 * allows.
 */
using System;
using System.Runtime.Serialization;

namespace Cynerix.iM2.Wireless.CommandParser.Exceptions
{
  [Serializable]
  public class ResponseException : ApplicationException
  {
    public ResponseException() { }
    public ResponseException(string message) : base(message) { }
    public ResponseException(string message, Exception inner) : base(message, inner) { }

    protected ResponseException(SerializationInfo info,
      StreamingContext context) : base(info, context) { }
  }
}
