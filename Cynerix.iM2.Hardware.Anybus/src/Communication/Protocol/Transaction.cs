using System;
using Cynerix.iM2.Hardware.Anybus.Communication.Components;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.Contracts;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.HandshakeRegister;
using Cynerix.iM2.Hardware.Anybus.Provider;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Communication.Protocol
{
    /// <summary>
    /// Represents a transaction to send a frame to the Anybus module and receives an answer.
    /// </summary>
    internal class Transaction : ITransaction, ITimeAwareTransaction, ISerialDataListener
    {
        #region Attributes

        /// <summary>
        /// Flag indicating whether this instance is disposing.
        /// </summary>
        private bool _disposing;

        /// <summary>
        /// Flag indicating whether this instance is disposed.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// IM2.Anybus communication manager.
        /// </summary>
        private readonly IOperatableCommunicationManager _manager;

        /// <summary>
        /// Controller used for communicating with the module.
        /// </summary>
        private readonly ISerialPortController _port;

        /// <summary>
        /// Telegram frame to send to the module.
        /// </summary>
        private readonly IOutgoingTelegramFrame _frame;

        /// <summary>
        /// Watchdog.
        /// </summary>
        private readonly IAnybusWatchdog _watchdog;

        /// <summary>
        /// Telegram frame received from the module.
        /// </summary>
        private IIncomingTelegramFrame _receivedFrame;

        /// <summary>
        /// Blocks the current thread until the frame is received.
        /// <remarks>This is where the response will be handled and this instance can be disposed.</remarks>
        /// </summary>
        private readonly System.Threading.ManualResetEventSlim _waitHandle;

        /// <summary>
        /// Flag indicating whether the correct frame is received.
        /// </summary>
        private volatile bool _correctFrameReceived;
        #endregion Attributes

        #region Properties

        /// <summary>
        /// Gets or sets the provider of the AnybusModuleDriver.
        /// </summary>
        internal IProvider Provider { private get; set; } = AnybusProvider.Instance;

        #endregion Properties

        #region Construction

        /// <summary>
        /// Creates a new instance of the <see cref="Transaction"/> class.
        /// </summary>
        /// <param name="manager">IM2.Anybus communication manager.</param>
        /// <param name="port">Controller used for communicating with the Anybus module.</param>
        /// <param name="bit">The value of the toggle bit.</param>
        /// <param name="frame">Telegram frame to send to the Anybus module.</param>
        public Transaction(IOperatableCommunicationManager manager, ISerialPortController port, Bit bit,
            IOutgoingTelegramFrame frame)
            : this(manager, port, bit, frame, null)
        {
            // The watchdog needs this instance to call back, so it can only be made after the
            // shared constructor has run.
            _watchdog = new AnybusWatchdog(this);
        }

        /// <summary>
        /// Creates a new instance of the <see cref="Transaction"/> class
        /// using a transaction timer.
        /// </summary>
        /// <param name="manager">IM2.Anybus communication manager.</param>
        /// <param name="port">Controller used for communicating with the Anybus module.</param>
        /// <param name="bit">The value of the toggle bit.</param>
        /// <param name="frame">Telegram frame to send to the Anybus module.</param>
        /// <param name="watchdog">Anybus module watchdog..</param>
        public Transaction(IOperatableCommunicationManager manager, ISerialPortController port, Bit bit,
            IOutgoingTelegramFrame frame, IAnybusWatchdog watchdog)
        {
            Bit = bit;
            _manager = manager;
            _port = port;
            _frame = frame;
            _waitHandle = new System.Threading.ManualResetEventSlim();
            ToggleBitMonitor = new ToggleBitMonitor(bit);
            _watchdog = watchdog;
            // The Guid tells transactions apart in the watchdog and analytics calls.
            Code = Guid.NewGuid();
        }

        #endregion Construction

        #region ITransaction implementation

        /// <summary>
        /// Flag indicating whether this instance is disposed.
        /// </summary>
        public bool IsDisposed
        {
            get { return _disposing || _disposed; }
        }

        /// <summary>
        /// Gets the value of the toggle bit.
        /// </summary>
        public Bit Bit { get; }

        /// <summary>
        /// Gets or sets the monitor for verifying the current toggle bit.
        /// </summary>
        public IToggleBitMonitor ToggleBitMonitor { private get; set; }

        /// <summary>
        /// Executes the sending and receiving process.
        /// </summary>
        /// <returns>
        /// The telegram response received.
        /// </returns>
        public IIncomingTelegramFrame Execute()
        {
            // The listener is attached before sending, so a fast answer cannot arrive before any
            // receiver is set.
            _port.AttachListener(this);
            // The current output process data goes into each frame, including empty polling
            // frames.
            _frame.ProcessData = Provider.Driver.GetOutputData();
            ToggleBitMonitor.SetBit(_frame);
            _watchdog.Start();
            _port.Send(_frame);
            // This blocks until Receive accepts a frame or Dispose sets the handle; after a
            // Dispose, _receivedFrame is null.
            _waitHandle.Wait();
            _port.DetachListener();

            return _receivedFrame;
        }

        #endregion ITransaction implementation

        #region ITimeAwareTransaction implementation

        /// <summary>
        /// Handles the <see cref="IAnybusWatchdog.Timeout"/> event of a <see cref="IAnybusWatchdog"/> instance.
        /// <remarks>
        /// Resends the frame.
        /// </remarks>
        /// </summary>
        public void Timeout()
        {
            // A timer tick that comes after the correct answer is ignored, so the frame is not
            // sent twice.
            if (_correctFrameReceived)
            {
                return;
            }

            AnybusLogger.Trace("AnybusWatchdog.Timeout");
            AnybusAnalytics.WatchdogTimeout();
            _watchdog.Restart();
            // The same frame with the same toggle bit is sent again, so the module can see it as a
            // repeat.
            _port.Send(_frame);
        }

        /// <summary>
        /// Handles the <see cref="IAnybusWatchdog.CommunicationLost"/> of a <see cref="IAnybusWatchdog"/> instance.
        /// <remarks>
        /// Reboots the communication with the module.
        /// </remarks>
        /// </summary>
        public void CommunicationLost()
        {
            AnybusLogger.Warning("Lost connection with Anybus module.");
            Provider.LifetimeManager.RebootCommunication(CommunicationLifetimeManager.RebootReason.CommunicationLost);
        }

        #endregion ITimeAwareTransaction implementation

        #region ISerialDataListener implementation

        /// <summary>
        /// Handles incoming data from the Anybus module. Checks the toggle bit and, if it matches,
        /// completes this transaction with the received frame.
        /// </summary>
        /// <param name="frame">The telegram frame received from the module.</param>
        public void Receive(IIncomingTelegramFrame frame)
        {
            // A frame whose toggle bit does not match this transaction's bit is dropped, and the
            // wait goes on.
            if (!ToggleBitMonitor.VerifyBit(frame))
            {
                return;
            }

            // This flag is volatile because Timeout reads it on the watchdog thread.
            _correctFrameReceived = true;
            _watchdog.Stop();
            _receivedFrame = frame;
            // The frame is passed to the manager before the caller is released, so its handling
            // comes before the next step.
            _manager.ProcessValidFrame(frame);
            _waitHandle.Set();
        }

        #endregion ISerialDataListener implementation

        /// <summary>
        /// Gets a unique code for this transaction.
        /// </summary>
        public Guid Code { get; }

        #region IDisposable implementation

        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            _disposing = true;

            // Setting the handle first frees a thread still waiting in Execute before the handle
            // is disposed.
            _waitHandle.Set();

            _watchdog?.Dispose();
            _waitHandle.Dispose();

            AnybusLogger.Trace(GetType().Name + " disposed.");
            _disposed = true;
            _disposing = false;
        }

        #endregion IDisposable implementation
    }
}
