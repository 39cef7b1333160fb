/*
 * Pairs an outgoing RequestCommand with the ResponseCommand expected back, and frames the traffic
 * with a one-byte sequence number. Outgoing bytes get the sequence byte in front, and incoming
 * frames have it stripped off. With sequence numbers enabled, CreateRequestSequenceNumber must be
 * called before DataToSend or ReceivedData is used, because both read SequenceNumber.
 */
using Cynerix.iM2.Wireless.CommandParser.Command.Base;
using System;
using System.Diagnostics;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.iM2.Wireless.CommandParser.Utils;

namespace Cynerix.iM2.Wireless.CommandParser.Command.Base
{
  public abstract class WirelessCommand
  {
    internal WirelessCommand(CommandCode requestCommandCode, Boolean hasErrorCode = true, Boolean oneWay = false)
    {
      OneWay = oneWay;
      Request = new RequestCommand(requestCommandCode);
      // The response code is the request code plus one, wrapped to a byte. For example, request
      // 0x10 expects response 0x11, and 0xFF wraps to 0x00.
      Response = new ResponseCommand((CommandCode)(byte)(((byte)requestCommandCode) + 1), hasErrorCode);
      RoundTripTimer = new Stopwatch();
    }

    public RequestCommand Request { get; private set; }

    public ResponseCommand Response { get; private set; }

    public Stopwatch RoundTripTimer { get; private set; }

    public SequenceNumber SequenceNumber { get; private set; }

    public Boolean OneWay { get; private set; }

    /// <summary>
    /// This flag can only be set through DisableSequenceNumber. It switches the framing in
    /// DataToSend and ReceivedData, and the setup in CreateRequestSequenceNumber.
    /// </summary>
    private Boolean _ignoreSequenceNumber;

    /// <summary>
    /// The sequence number created later is marked as already matched by its reply.
    /// </summary>
    protected void DisableSequenceNumber()
    {
      _ignoreSequenceNumber = true;
    }
    
    /// <summary>
    /// The default is 10 retries. Subclasses override this to use fewer.
    /// </summary>
    public virtual byte NumberOfRetries
    {
      get
      {
        return 10;
      }
    }

    public byte[] DataToSend
    {
      get
      {
        // When enabled, the frame is the sequence byte followed by the request data; when
        // disabled, it is the request data alone.
        return ByteArray.Create(_ignoreSequenceNumber ? new byte[0] : ByteArray.ToArray(SequenceNumber.Request), Request.Data);
      }
    }

    public byte[] ReceivedData
    {
      set
      {
        int index = 0;
        // When enabled, the first incoming byte is taken as the echoed sequence number and left
        // out of the payload. For example, 5 bytes in leave 4 for Response, and an empty array
        // throws at value[0].
        if (!_ignoreSequenceNumber)
        {
          SequenceNumber.Response = value[0];
          index = 1;
        }

        int length = value.Length - index;

        byte[] data = new byte[length];

        Buffer.BlockCopy(value, index, data, 0, length);
        Response.ReceivedData = data;
      }
    }

    public void CreateRequestSequenceNumber(byte sequenceNumber)
    {
      SequenceNumber = new SequenceNumber(sequenceNumber);
      if (_ignoreSequenceNumber)
      {
        SequenceNumber.Response = sequenceNumber;
      }
    }
  }
}
