using System;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using Cynerix.iM2.Fiber.Common;

namespace Cynerix.iM2.Level2.PhysicalLayer.Protocols
{
    /// <summary>
    /// Represents a fiber cartridge protocol implementation.
    /// </summary>
    public class FiberCartridgeProtocol : ProtocolBase
    {
        #region Lifespan        

        /// <summary>
        /// Cancelled by Dispose so that a ReadData poll in progress stops within one 5 ms step.
        /// </summary>
        private CancellationTokenSource canceller = new CancellationTokenSource();

        /// <summary>
        /// Initializes a new instance of FiberCartridgeProtocol.
        /// </summary>
        /// <param name="serialPort">the serial port for communication.</param>        
        public FiberCartridgeProtocol(SerialPort serialPort)
            : base(ProtocolId.FiberCartridge, serialPort, 0)
        {
        }

        #endregion        

        #region Protocol Events       

        /// <summary>
        /// Writes data to the serial port.
        /// </summary>
        /// <param name="data">the data to write.</param>
        /// <exception cref="Exception">the transmission failed.</exception>        
        public override void Write(byte[] data)
        {
            this.EnsureOpen();
            SerialPort.Write(data, 0, data.Length);
        }

        /// <summary>
        /// Read the specified number of bytes from the serial port
        /// </summary>
        /// <param name="numBytesToRead">the number of bytes to read</param>
        /// <returns>a byte array of the received bytes of length "numBytesToRead"</returns>
        public byte[] ReadData(uint numBytesToRead)
        {
            this.EnsureOpen();
            byte[] buffer = new byte[numBytesToRead];            
            int bytesReceived = 0;
            int nrOfTries = 0;
            // The read timeout is turned into 5 ms polling steps: with a ReadTimeout of 500 that
            // gives 100 tries, about 500 ms. An infinite timeout (-1) gives zero tries, so the
            // method throws with nothing read.
            int maxNrOfTries = SerialPort.ReadTimeout / 5;
            while (bytesReceived < numBytesToRead && nrOfTries < maxNrOfTries)
            {
                if (this.canceller.IsCancellationRequested)
                {
                    break;
                }
                nrOfTries++;
                Thread.Sleep(5);
                // Nothing is read until the rest of the reply is buffered.
                if (SerialPort.BytesToRead >= numBytesToRead - bytesReceived)
                {
                    try
                    {                                           
                        // A short Read leaves bytesReceived below the target, and the polling
                        // continues for the rest.
                        bytesReceived += SerialPort.Read(buffer,
                            bytesReceived,
                            (int)(numBytesToRead - bytesReceived));
                    }
                    catch (TimeoutException)
                    {
                        throw new FiberCartridgeException("Timeout during read operation :expected " + numBytesToRead +
                            " actually read " + bytesReceived);
                    }
                    catch (Exception ex)
                    {
                        throw new FiberCartridgeException("Exception during read operation :expected " + numBytesToRead +
                            " actually read " + bytesReceived, ex);
                    }                                        
                }
            }

            // Cancellation, running out of tries or a short read all end here with a
            // FiberCartridgeException, never with a partial buffer.
            if (numBytesToRead != buffer.Length || numBytesToRead != bytesReceived)
            {
                throw new FiberCartridgeException("The expected number of bytes wasn't received from the cartridge during a WriteRead operation: expected " + numBytesToRead + 
                    " actually read " + bytesReceived);
            }
            else
            {
                return buffer;
            }
        }

        public override void Dispose()
        {
            if (this.canceller != null)
            {
                this.canceller.Cancel();
            }
            
            base.Dispose();
        }
        #endregion        
    }
}
