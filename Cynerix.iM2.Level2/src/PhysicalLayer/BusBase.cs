/*
 * Buffers register writes for a fixed-size bus image and hands them to a subclass's OnWrite(data,
 * offset). WriteRegisters and SendRegisters both post the work to writeThread under ThisLock. The
 * first only logs failures; the second blocks until the posted action has run and rethrows its
 * failure. Every path ends in ProcessDataToWrite, which checks the offset, trims data that would
 * run past Capacity and copies it into the shared buffer. When SwapLoByteHighByte is set, it then
 * sends the whole buffer instead of the new bytes.
 */
using System;
using System.Reflection;
using System.Threading;
using Cynerix.iM2.General.Tasks;
using Cynerix.iM2.Level2.Utils;

namespace Cynerix.iM2.Level2.PhysicalLayer
{
    public abstract class BusBase : PhysicalBase, IPhysicalBus
    {
        /// <summary>
        /// Holds the accumulated image of all writes, Capacity bytes long; each write overwrites
        /// only its own range, so bytes from earlier writes stay.
        /// </summary>
        protected byte[] buffer;

        public int Capacity { get; private set; }
        public bool SwapLoByteHighByte { get; private set; }

        /// <summary>
        /// Does not wait for the posted action; an exception thrown there is logged and raised as a
        /// Level2 log message, never returned to the caller.
        /// </summary>
        public void WriteRegisters(byte[] data, int offset)
        {
            ThrowIfDisposed();

            lock (ThisLock)
            {
                this.writeThread.Post((arg) =>
                {
                    try
                    {
                        // Checked again because the object may have been disposed between posting
                        // and running.
                        this.ThrowIfDisposed();
                        OnWriteRegisters(arg.Item1, arg.Item2);
                    }
                    catch (Exception ex)
                    {
                        Logging.SyncLogger.LogException(ex, string.Format("{0} failure writing registers: {1}", GetType().Name, ex.Message));
                        RaiseLevel2Log(string.Format("{0} failure writing registers: {1}", GetType().Name, ex.Message));
                    }
                }, new Tuple<byte[], int>(data, offset));
            }
        }

        public void SendRegisters(byte[] data, int offset)
        {
            ThrowIfDisposed();

            // The lock covers only the Post call, and the wait happens outside it. The finally
            // block sets the signal on success and failure alike, so Wait returns once the action
            // has run either way.
            ManualResetEventSlim signal = new ManualResetEventSlim(false);
            Exception exceptionCatch = null;
            lock (ThisLock)
            {
                this.writeThread.Post((arg) =>
                {
                    try
                    {
                        this.ThrowIfDisposed();
                        OnWriteRegisters(arg.Item1, arg.Item2);
                    }
                    catch (Exception ex)
                    {
                        exceptionCatch = ex;

                        Logging.SyncLogger.LogException(ex, string.Format("{0} failure sending registers: {1}", GetType().Name, ex.Message));
                        RaiseLevel2Log(string.Format("{0} failure sending registers: {1}", GetType().Name, ex.Message));
                    }
                    finally
                    {
                        signal.Set();
                    }
                }, new Tuple<byte[], int>(data, offset));
            }
            signal.Wait();

            if (exceptionCatch != null)
            {
                throw new TargetInvocationException("failure sending registers, see inner exception for details", exceptionCatch);
            }
        }

        protected BusBase(int capacity, bool swapLoByteHighByte)
        {
            if (capacity < 1)
            {
                throw new ArgumentOutOfRangeException("capacity");
            }
            Capacity = capacity;
            SwapLoByteHighByte = swapLoByteHighByte;
            buffer = new byte[Capacity];
        }

        public override void CloseAndCleanUp()
        {
            if (buffer != null)
            {
                buffer = null;
            }
        }

        protected sealed override void OnWrite(byte[] data)
        {
            ProcessDataToWrite(data, 0);
        }

        protected void OnWriteRegisters(byte[] data, int offset)
        {
            ProcessDataToWrite(data, offset);
        }

        protected abstract void OnWrite(byte[] data, int offset);

        protected internal void ProcessDataToWrite(byte[] data, int offset)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // Offset must lie in 0..Capacity-1; an empty data array passes these checks and copies
            // nothing.
            if (offset < 0 || offset >= Capacity)
            {
                throw new ArgumentOutOfRangeException("offset");
            }
            // Example: with Capacity 10, offset 6 and 8 bytes, 6 + 8 = 14 exceeds 10, so only the
            // first 10 - 6 = 4 bytes are kept and the rest are dropped.
            if (offset + data.Length > Capacity)
            {
                RaiseLevel2Log(string.Format("{0}: buffer overflow detected; trimming data to send", this.GetType().Name));

                byte[] b = new byte[Capacity - offset];
                Array.Copy(data, 0, b, 0, b.Length);
                data = b;
            }

            Array.Copy(data, 0, buffer, offset, data.Length);

            // With swapping on, OnWrite gets the value ByteConverter.Swap returns for the entire
            // buffer, at offset 0, not just the newly written bytes.
            if (SwapLoByteHighByte)
            {
                data = ByteConverter.Swap(buffer, TypeCode.Byte, TypeCode.UInt16);
                offset = 0;
            }

            OnWrite(data, offset);
        }
    }
}
