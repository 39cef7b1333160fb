/*
 * Pairs an object message with the function that parses its response bytes. The communication
 * manager's GetResponse takes the pair and returns the typed value.
 */
using System;
using Cynerix.iM2.Hardware.Anybus.Message;

namespace Cynerix.iM2.Hardware.Anybus.Message
{
  internal sealed class ObjectMessageDataParserWrapper<T>
  {
    public Func<byte[], T> ParseIncomingData { get; }
    public IObjectMessage ObjectMessage { get; }

    public ObjectMessageDataParserWrapper(IObjectMessage objectMessage, Func<byte[], T> parseFunction)
    {
      ObjectMessage = objectMessage;
      ParseIncomingData = parseFunction;
    }
  }
}
