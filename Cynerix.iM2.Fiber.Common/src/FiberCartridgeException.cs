/*
 * Declares an exception type with no members of its own, and each constructor passes its arguments
 * unchanged to the matching base Exception constructor.
 */
using System;

namespace Cynerix.iM2.Fiber.Common
{
  [Serializable]
  public class FiberCartridgeException : Exception
  {
    public FiberCartridgeException()
      : base()
    {
    }

    public FiberCartridgeException(string message)
      : base(message)
    {
    }

    public FiberCartridgeException(string message, Exception innerException)
      : base(message, innerException)
    {
    }

    /// <summary>
    /// Rebuilds the exception from serialized data during formatter-based deserialization of this
    /// Serializable type.
    /// </summary>
    protected FiberCartridgeException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext streamingContext)
      : base(info, streamingContext)
    {
    }
  }
}
