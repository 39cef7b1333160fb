using System;
using System.IO.Ports;
using System.Threading;

namespace Cynerix.iM2.Level2.PhysicalLayer.Protocols
{
    /// <summary>
    /// A framing protocol over a serial port. The port is opened on first use; from then on, when a read buffer
    /// is given, a reader thread hands every chunk received to OnReceived, which raises Read with the payloads.
    /// </summary>
    public abstract class ProtocolBase : IDisposable
    {
        private Thread _reader;
        private volatile bool _disposed;

        protected ProtocolBase(ProtocolId protocolId, SerialPort serialPort, int readBufferSize)
        {
            ProtocolId = protocolId;
            SerialPort = serialPort;
            ReadBufferSize = readBufferSize;
        }

        public ProtocolId ProtocolId { get; private set; }

        public int ReadBufferSize { get; private set; }

        public SerialPort SerialPort { get; private set; }

        /// <summary>Raised on the reader thread with each payload received.</summary>
        public event Action<byte[]> Read;

        public abstract void Write(byte[] data);

        /// <summary>Opens the port if needed and starts reading when a read buffer is given.</summary>
        protected void EnsureOpen()
        {
            lock (this)
            {
                if (_disposed)
                {
                    throw new ObjectDisposedException(GetType().Name);
                }
                if (!SerialPort.IsOpen)
                {
                    SerialPort.Open();
                }
                if (_reader == null && ReadBufferSize > 0)
                {
                    // Reads wake up now and then, so the reader sees Dispose.
                    if (SerialPort.ReadTimeout == SerialPort.InfiniteTimeout)
                    {
                        SerialPort.ReadTimeout = 500;
                    }
                    _reader = new Thread(ReadLoop) { IsBackground = true, Name = GetType().Name + " " + SerialPort.PortName };
                    _reader.Start();
                }
            }
        }

        private void ReadLoop()
        {
            var buffer = new byte[ReadBufferSize];
            while (!_disposed)
            {
                int count;
                try
                {
                    count = SerialPort.BaseStream.Read(buffer, 0, buffer.Length);
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch (Exception)
                {
                    // The port was closed (Dispose) or lost.
                    return;
                }
                if (count > 0)
                {
                    var chunk = new byte[count];
                    Array.Copy(buffer, chunk, count);
                    OnReceived(chunk);
                }
            }
        }

        /// <summary>Takes the bytes as they arrive; a protocol without framing passes them on as they are.</summary>
        protected virtual void OnReceived(byte[] data)
        {
            OnRead(data);
        }

        protected void OnRead(byte[] payload)
        {
            Read?.Invoke(payload);
        }

        public virtual void Dispose()
        {
            lock (this)
            {
                _disposed = true;
            }
            // The reader leaves within one read timeout. The port is closed only after that, so the
            // reader never reads its descriptor once the number is given to another file.
            if (_reader != null && _reader != Thread.CurrentThread)
            {
                _reader.Join();
            }
            SerialPort.Dispose();
            Read = null;
        }
    }
}
