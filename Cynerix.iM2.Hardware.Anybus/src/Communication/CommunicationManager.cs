/*
 * Runs the serial link to the Anybus module. It opens the port and steps through communication
 * states posted to one consumer, while each valid incoming frame is handed to the Anybus state
 * machine through a second consumer. Host commands go onto a public queue, and their callers block
 * in GetResponse until the command raises Complete. Dispose cancels those waits, empties the queue
 * and releases the current state, the port and both consumers. The constructor only builds
 * collaborators; StartCommunication must be called before anything talks to the module.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using Cynerix.iM2.General.Tasks;
using Cynerix.iM2.Hardware.Anybus.Communication.Components;
using Cynerix.iM2.Hardware.Anybus.Communication.Protocol;
using Cynerix.iM2.Hardware.Anybus.Communication.States;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.Contracts;
using Cynerix.iM2.Hardware.Anybus.Message;
using Cynerix.iM2.Hardware.Anybus.StateMachine;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Communication
{
    internal class CommunicationManager : IOperatableCommunicationManager
    {
        private readonly IAnybusStateMachine _stateMachine;

        private volatile bool _disposing;

        private volatile bool _disposed;
        private readonly CancellationTokenSource _disposeCancellation = new CancellationTokenSource();
        private readonly Consumer _stateConsumer;
        private readonly Consumer _eventConsumer;
        private byte _lastUsedMessageId;

        public CommunicationManager(string port, IAnybusStateMachine stateMachine)
        {
            _stateMachine = stateMachine;
            Commands = new ConcurrentQueue<IHostCommand>();

            _stateConsumer = new Consumer();
            _eventConsumer = new Consumer();

            SerialPort = new SerialPortController(port);
            FrameFactory = new FrameFactory();
            // The protocol elements factory receives this manager and the same port controller, so
            // the elements it builds can reach this instance's command queue and port.
            ProtocolElementsFactory = new ProtocolElementsFactory(this, SerialPort);
            StateFactory = new StateFactory();
        }

        public bool IsDisposed
        {
            get { return _disposing || _disposed; }
        }

        public IFrameFactory FrameFactory { get; set; }
        public IProtocolElementsFactory ProtocolElementsFactory { get; set; }

        public ConcurrentQueue<IHostCommand> Commands { get; }
        /// <summary>
        /// FrameFactory reads this into the control handshake register of every outgoing frame it
        /// builds.
        /// </summary>
        public bool AcceptCommands { get; set; }


        internal ICommunicationState State { get; private set; }
        public ISerialPortController SerialPort { get; set; }

        internal IStateFactory StateFactory { private get; set; }

        public void StartCommunication()
        {
            SerialPort.Start();
            // The port starts first; if Start throws, no state is posted.
            ChangeState<InitiateState>();
        }

        public void ChangeState<T>(object customData = null) where T : ICommunicationState
        {
            // customData travels as the post argument into StateFactory.Create. Exceptions from
            // creating the state or from DoWork are logged and not rethrown, and a failed Create
            // leaves State at its previous value.
            _stateConsumer.Post(additionalConstructorParameter =>
            {
                try
                {
                    State = StateFactory.Create<T>(this, additionalConstructorParameter);
                    // Dispose releases only the state that is current when it runs, so a state
                    // made after it began is released here instead of waiting on a closed port.
                    if (IsDisposed)
                    {
                        State.Dispose();
                        return;
                    }
                    State.DoWork();
                }
                catch (Exception e)
                {
                    AnybusLogger.Exception(e, e.Message);
                }
            }, customData);
        }

        public byte GetUniqueMessageId()
        {
            // Pre-increment, so the first id is 1. In an unchecked context the byte wraps from 255
            // back to 0, so ids repeat after 256 calls.
            return ++_lastUsedMessageId;
        }

        public void SetCommunicationSpeed(byte communicationFrequency)
        {
            SerialPort.SetFrequency(communicationFrequency);
        }

        public void ProcessValidFrame(IIncomingTelegramFrame frame)
        {
            _eventConsumer.Post(receivedFrame =>
            {
                // The module's reported state, taken from the status handshake register, drives
                // the state machine on every valid frame, including one with no process data.
                _stateMachine.TransitionTo(receivedFrame.StatusHandshakeRegister.AnybusCurrentState);

                if (receivedFrame.ProcessData.Length > 0)
                {
                    _stateMachine.HandleReceivedData(receivedFrame.ProcessData);
                }
            }, frame);
        }

        public void SendCommand(IObjectMessage message, Action customAction = null)
        {
            GetResponse(new ObjectMessageDataParserWrapper<byte[]>(message, bytes => bytes), customAction);
        }

        /// <summary>
        /// Blocks the caller until the queued command raises Complete. If the manager is disposed
        /// first, the wait ends with an ObjectDisposedException.
        /// </summary>
        public T GetResponse<T>(ObjectMessageDataParserWrapper<T> message, Action customAction = null) 
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name,
                    "The " + GetType().Name + " is disposed. It is not possible to perform commands anymore.");
            }

            var waitHandle = new ManualResetEventSlim();

            var command = ProtocolElementsFactory.CreateHostCommand(message.ObjectMessage);
            byte[] result = null;
            // The handler stores the raw reply and runs customAction on the thread that raises
            // Complete; only after that is the waiting caller released.
            command.Complete += data =>
            {
                result = data;
                customAction?.Invoke();
                waitHandle.Set();
            };

            Commands.Enqueue(command);
            try
            {
                // There is no timeout, so the wait ends only on Complete or on cancellation from
                // Dispose. If Dispose ran after the check above, the already cancelled token ends
                // the wait at once.
                waitHandle.Wait(_disposeCancellation.Token);
            }
            catch (OperationCanceledException)
            {
                throw new ObjectDisposedException(GetType().Name,
                    "The " + GetType().Name + " is disposed. It is not possible to perform commands anymore.");
            }

            // The wrapper turns the raw reply into T; SendCommand uses an identity parser and
            // discards the bytes.
            return message.ParseIncomingData(result);
        }

        /// <summary>
        /// Pending commands are dropped without raising Complete; callers already blocked in
        /// GetResponse are released with an ObjectDisposedException.
        /// </summary>
        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            _disposing = true;
            // Cancelling first releases every caller blocked in GetResponse before the queue is
            // emptied and the port is closed.
            _disposeCancellation.Cancel();


            IHostCommand hostCommand;
            while (Commands.TryPeek(out hostCommand))
            {
                Commands.TryDequeue(out hostCommand);
            }

            State?.Dispose();
            SerialPort?.Dispose();
            _stateConsumer?.Dispose();
            _eventConsumer?.Dispose();

            AnybusLogger.Trace("{0} disposed.", GetType().Name);

            _disposed = true;
            _disposing = false;
        }
    }
}
