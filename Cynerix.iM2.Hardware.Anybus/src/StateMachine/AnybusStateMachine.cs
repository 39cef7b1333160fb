/*
 * Maps the module states reported through the Anybus handshake to state classes and switches
 * between them. The constructor scans the calling assembly for classes tagged with
 * RelatedModuleStateAttribute and builds a table from reported state to class. TransitionTo drops
 * repeats of the last reported state, creates a fresh state object, calls Exit on the old one and
 * then Enter on the new one. Received data goes to whichever state is current. Reported states
 * with no tagged class fall back to UnknownState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.HandshakeRegister;
using Cynerix.iM2.Hardware.Anybus.StateMachine.States;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.StateMachine
{
    internal class AnybusStateMachine : IAnybusStateMachine, IDisposable
    {
        private bool _disposing;
        private bool _disposed;

        private readonly Dictionary<AnybusState, Type> _stateLookupTable;

        /// <summary>
        /// This is null until the first TransitionTo call, so the first reported state is always
        /// treated as a change.
        /// </summary>
        private AnybusState? _lastKnownState;

        public AnybusStateMachine()
        {
            // ToDictionary throws if two classes claim the same state, so each AnybusState maps to
            // at most one class; the search covers the assembly of the caller of this constructor.
            _stateLookupTable = (
                from type in Assembly.GetCallingAssembly().GetTypes()
                where type.GetCustomAttributes(typeof(RelatedModuleStateAttribute), true).Any()
                select new { type, attributes = type.GetCustomAttributes(typeof(RelatedModuleStateAttribute), true).OfType<RelatedModuleStateAttribute>() }
                ).ToDictionary(k => k.attributes.Single().TargetState, v => v.type);

            CurrentState = new UnknownState();
        }

        public bool IsDisposed => _disposing || _disposed;

        /// <summary>
        /// Gets whether the setup of the anybus is complete.
        /// </summary>
        public bool SetupComplete { get; set; }

        internal IState CurrentState { get; private set; }

        public void TransitionTo(AnybusState newState)
        {
            if (!IsNewAnybusState(newState))
            {
                return;
            }

            AnybusLogger.Info($"Anybus module state changed to {newState}.");

            var targetStateType = GetTargetStateType(newState);

            // Different reported states can resolve to the same class, for example two unmapped
            // states that both give UnknownState; the current object is then kept and Enter is not
            // repeated.
            if (CurrentState.GetType() == targetStateType)
            {
                return;
            }

            // An exception from construction, Exit or Enter is logged and swallowed. If Exit
            // throws, the old state stays current; if Enter throws, CurrentState already points at
            // the new state.
            try
            {
                var newStateInstance = (IState)Activator.CreateInstance(targetStateType);
                AnybusLogger.Info("Changing software state to " + newStateInstance.GetType().Name + ".");
                CurrentState.Exit();
                CurrentState = newStateInstance;
                CurrentState.Enter();
            }
            catch (Exception exception)
            {
                AnybusLogger.Exception(exception, exception.Message);
            }
        }

        public void HandleReceivedData(byte[] receivedData)
        {
            CurrentState.HandleReceivedData(receivedData);
        }

        private Type GetTargetStateType(AnybusState state)
        {
            return _stateLookupTable.ContainsKey(state) ? _stateLookupTable[state] : typeof(UnknownState);
        }

        private bool IsNewAnybusState(AnybusState state)
        {
            if (_lastKnownState == null)
            {
                _lastKnownState = state;
                // State change
                return true;
            }

            var lastKnownState = _lastKnownState.Value;
            if (lastKnownState != state)
            {
                _lastKnownState = state;

                // State change
                return true;
            }

            return false;
        }

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            _disposing = true;

            AnybusLogger.Trace("{0} disposed.", GetType().Name);

            _disposed = true;
            _disposing = false;
        }
    }
}
