using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;

namespace Cynerix.iM2.Level2.PhysicalLayer.Protocols
{
    /// <summary>
    /// Frames each message as STX text ETX; with StxBccEtx the block check character (XOR of the text bytes)
    /// goes before ETX, with StxEtxBcc after it. Received frames are cut at STX/ETX, their BCC checked, and the
    /// text raised; bytes outside a frame and frames with a wrong BCC are dropped.
    /// </summary>
    public class StxEtxProtocol : ProtocolBase
    {
        private readonly List<byte> _frame = new List<byte>();
        private bool _inFrame;

        public StxEtxProtocol(ProtocolId protocolId, SerialPort serialPort, int readBufferSize)
            : base(protocolId, serialPort, readBufferSize)
        {
        }

        public override void Write(byte[] data)
        {
            var telegram = new List<byte> { AsciiTable.STX };
            telegram.AddRange(data);
            if (ProtocolId == ProtocolId.StxBccEtx)
            {
                telegram.Add(CalculateBcc(data));
            }
            telegram.Add(AsciiTable.ETX);
            if (ProtocolId == ProtocolId.StxEtxBcc)
            {
                telegram.Add(CalculateBcc(data));
            }
            EnsureOpen();
            SerialPort.Write(telegram.ToArray(), 0, telegram.Count);
        }

        /// <summary>XOR of all bytes of the text; STX and ETX are not included.</summary>
        public static byte CalculateBcc(IEnumerable<byte> text)
        {
            return text.Aggregate((byte)0, (bcc, b) => (byte)(bcc ^ b));
        }

        protected override void OnReceived(byte[] data)
        {
            foreach (byte b in data)
            {
                if (!_inFrame)
                {
                    // Waits for STX; with the BCC after ETX, the byte after ETX completes the frame.
                    if (_frame.Count > 0 && _frame[_frame.Count - 1] == AsciiTable.ETX)
                    {
                        _frame.Add(b);
                        Complete();
                    }
                    else if (b == AsciiTable.STX)
                    {
                        _frame.Clear();
                        _inFrame = true;
                    }
                    continue;
                }
                _frame.Add(b);
                if (b == AsciiTable.ETX)
                {
                    _inFrame = false;
                    if (ProtocolId != ProtocolId.StxEtxBcc)
                    {
                        Complete();
                    }
                }
            }
        }

        /// <summary>Raises the text of the frame held (text, ETX and the BCC where used) when its BCC holds.</summary>
        private void Complete()
        {
            var frame = new List<byte>(_frame);
            _frame.Clear();
            byte bcc = 0;
            if (ProtocolId == ProtocolId.StxEtxBcc)
            {
                bcc = frame[frame.Count - 1];
                frame.RemoveAt(frame.Count - 1);
            }
            frame.RemoveAt(frame.Count - 1);
            if (ProtocolId == ProtocolId.StxBccEtx && frame.Count > 0)
            {
                bcc = frame[frame.Count - 1];
                frame.RemoveAt(frame.Count - 1);
            }
            if (ProtocolId == ProtocolId.StxEtx || CalculateBcc(frame) == bcc)
            {
                OnRead(frame.ToArray());
            }
        }
    }
}
