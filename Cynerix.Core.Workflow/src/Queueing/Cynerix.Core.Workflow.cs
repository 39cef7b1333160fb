/*
 * Defines the building blocks of an event-driven state machine: a priority event queue, a test
 * wrapper for state handles, the abort event, cancelable event arguments, the built-in pseudo
 * states, and the contract interfaces and delegates that connect them. Every event carries an
 * EventPriority. EventQueue keeps one FIFO queue per priority and hands out the oldest event of
 * the highest nonempty priority. The pseudo states act on their IStateMachine only in OnDo: the
 * abort and end states mark it final, aborted or not, and the initial state resets it.
 */
namespace Cynerix.Core.Workflow.Queueing {
    using Cynerix.Core.Workflow.Contracts;
    using Cynerix.Core.Workflow.Core;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    
    /// <summary>
    /// Every public member except Dispose takes _lock, so Count, Enqueue and Dequeue each see a
    /// consistent set of queues.
    /// </summary>
    internal class EventQueue : IDisposable {
        /// <summary>
        /// Holds one queue per EventPriority value; the key order set in the constructor decides
        /// which queue Dequeue checks first.
        /// </summary>
        private System.Collections.Generic.Dictionary<EventPriority, Queue<IEvent>> _eventsQueueDictionary;
        private readonly object _lock;
        public EventQueue() {
            this._lock = new object();
            this._eventsQueueDictionary = new System.Collections.Generic.Dictionary<EventPriority, Queue<IEvent>>();
            // Adds keys from the highest numeric value down: High (2), then Medium (1), then Low
            // (0). The scan in Dequeue follows the dictionary's enumeration of these entries, so
            // it meets High first. A new enum member gets its own queue here, ranked by its
            // number.
            foreach (EventPriority item in Enum.GetValues(typeof(EventPriority)).Cast<EventPriority>().OrderByDescending<EventPriority, int>(p => ((int)(p)))) {
                this._eventsQueueDictionary.Add(item, new Queue<IEvent>());
            }
        }
        
        public int Count() {
            lock (this._lock) {
                // Totals the events across all priorities, so 2 High plus 3 Low events gives 5.
                return this._eventsQueueDictionary.Values.Sum<Queue<IEvent>>(v => v.Count());
            }
        }
        
        public IEvent Dequeue() {
            lock (this._lock) {
                // Returns from the first nonempty queue. With one High and three Low events
                // queued, the High one comes out first; within one priority, events leave in
                // arrival order.
                foreach (Queue<IEvent> eventQueue in this._eventsQueueDictionary.Values) {
                    if ((eventQueue.Count > 0)) {
                        return eventQueue.Dequeue();
                    }
                }
            }
            // Reached only when every queue was empty under the lock. Checking Count first does
            // not rule this out, because another thread may empty the queues between the two
            // calls.
            throw new System.InvalidOperationException("All internal queues are empty");
        }
        
        public void Enqueue(IEvent eventToEnqueue) {
            lock (this._lock) {
                // A priority outside the declared enum values, such as (EventPriority)5 cast from
                // an int, has no queue and falls through to the exception below.
                if (this._eventsQueueDictionary.ContainsKey(eventToEnqueue.Priority)) {
                    Queue<IEvent> queue = this._eventsQueueDictionary[eventToEnqueue.Priority];
                    queue.Enqueue(eventToEnqueue);
                    return;
                }
            }
            throw new System.InvalidOperationException("No matching queue for this priority is found");
        }
        
        public void Dispose() {
            if ((this._eventsQueueDictionary != null)) {
                // Empties every queue before dropping the dictionary; setting the field to null
                // makes a second Dispose call do nothing.
                this._eventsQueueDictionary.Values.ToList<Queue<IEvent>>().ForEach(q => q.Clear());
                this._eventsQueueDictionary.Clear();
                this._eventsQueueDictionary = null;
            }
        }
    }
}
namespace Cynerix.Core.Workflow.Testing {
    using Cynerix.Core.Workflow;
    using Cynerix.Core.Workflow.Contracts;
    
    /// <summary>
    /// Gives tests public methods that each call Execute on the matching CanEnter, Enter, Do, Exit,
    /// CanTransitionTo or CanTransitionFrom member inherited from StateHandle, so a state's steps
    /// can be run one at a time.
    /// </summary>
    public sealed class TestableStateHandle : StateHandle {
        public TestableStateHandle(StateBase tut) : 
                base(tut) {
        }
        
        public bool TestCanEnter() {
            return this.CanEnter.Execute();
        }
        
        public void TestEnter() {
            this.Enter.Execute();
        }
        
        public void TestDo() {
            this.Do.Execute();
        }
        
        public void TestExit() {
            this.Exit.Execute();
        }
        
        /// <summary>
        /// Passes the candidate state through to the base member and returns its result unchanged.
        /// </summary>
        public bool TestCanTransitionTo(IState nextState) {
            return this.CanTransitionTo.Execute(nextState);
        }
        
        public bool TestCanTransitionFrom(IState previousState) {
            return this.CanTransitionFrom.Execute(previousState);
        }
    }
}
namespace Cynerix.Core.Workflow.Core {
    using Cynerix.Core.Workflow.Contracts;
    
    /// <summary>
    /// Always reports High priority, so EventQueue dequeues it ahead of any queued Medium or Low
    /// event. AbortStateMachine is a plain settable flag with no logic in this class.
    /// </summary>
    public class AbortEvent : IEvent {
        public bool AbortStateMachine {
            get;
            set;
        }
        
        public EventPriority Priority {
            get {
                return EventPriority.High;
            }
        }
    }
    
    /// <summary>
    /// Adds a settable Cancel flag to the data-carrying EventArgs&lt;T&gt;. It is the argument type
    /// of DataCancelEventHandler, which IActiveEventDispatcher uses for UnobservedException.
    /// </summary>
    public class CancelEventArgs<T> : EventArgs<T> {
        public bool Cancel {
            get;
            set;
        }
        
        public CancelEventArgs(T data) : 
                base(data) {
        }
    }
}
namespace Cynerix.Core.Workflow.States {
    using Cynerix.Core.Workflow;
    using Cynerix.Core.Workflow.Contracts;
    using System;
    
    /// <summary>
    /// Marks its state machine as final and aborted when its Do step runs.
    /// </summary>
    internal sealed class AbortState : PseudoState {
        public AbortState(IStateMachine stateMachine) : 
                base(stateMachine) {
        }
        
        protected internal override void OnDo() {
            base.StateMachine.SetFinal(true);
        }
    }
    
    internal sealed class EndState : PseudoState {
        public EndState(IStateMachine stateMachine) : 
                base(stateMachine) {
        }
        
        /// <summary>
        /// Passes false where AbortState passes true, so the machine ends as final without being
        /// aborted.
        /// </summary>
        protected internal override void OnDo() {
            base.StateMachine.SetFinal(false);
        }
    }
    
    /// <summary>
    /// Overrides no step, so its behavior is whatever StateBase supplies; it only carries the
    /// exception it was created with.
    /// </summary>
    internal sealed class ErrorState : PseudoState {
        public ErrorState(IStateMachine stateMachine, Exception error) : 
                base(stateMachine) {
            this.Error = error;
        }
        
        public Exception Error {
            get;
            private set;
        }
    }
    
    internal sealed class InActiveState : PseudoState {
        public InActiveState(IStateMachine stateMachine) : 
                base(stateMachine) {
        }
    }
    
    internal sealed class InitialState : PseudoState {
        public InitialState(IStateMachine stateMachine) : 
                base(stateMachine) {
        }
        
        /// <summary>
        /// Resets the owning machine when the Do step runs.
        /// </summary>
        protected internal override void OnDo() {
            base.StateMachine.Reset();
        }
    }
    
    /// <summary>
    /// Serves as the base for the built-in states; it adds nothing to StateBase and only passes the
    /// machine on.
    /// </summary>
    internal class PseudoState : StateBase {
        public PseudoState(IStateMachine stateMachine) : 
                base(stateMachine) {
        }
    }
}
namespace Cynerix.Core.Workflow.Contracts {
    using Cynerix.Core.Workflow.Core;
    using System;
    
    /// <summary>
    /// Describes a dispatcher that reports whether it is running and exposes a FatalException.
    /// UnobservedException hands the exception over in CancelEventArgs, so handlers can set Cancel.
    /// </summary>
    public interface IActiveEventDispatcher : IEventDispatcher, IDisposable {
        bool IsRunning {
            get;
        }
        
        Exception FatalException {
            get;
        }
        
        event DataCancelEventHandler<Exception> UnobservedException;
    }
    
    public interface IComponent : IComponentInfo, IProcessEvent<IEvent> {
        IComponent Chain(IComponent nextComponentInChain);
        
        void Activate();
        
        void Deactivate();
    }
    
    public interface IComponentChain : IProcessEvent<IEvent> {
        IComponentInfo FirstComponentOfChain {
            get;
        }
        
        void AttachFirstLink(IComponent firstComponentOfChain);
        
        void ActivateAllComponents();
        
        void DeactivateAllComponents();
    }
    
    public interface IComponentInfo {
        System.String LogicalName {
            get;
        }
        
        bool IsActivated {
            get;
        }
        
        IComponent Succesor {
            get;
        }
    }
    
    public interface IEvent {
        EventPriority Priority {
            get;
        }
    }
    
    public interface IEventDispatcher : IDisposable {
        bool IsTerminated {
            get;
        }
        
        bool IsAborted {
            get;
        }
        
        bool IsDisposed {
            get;
        }
        
        event EventHandler Terminated;
        
        event DataEventHandler<IEvent> Received;
        
        void Run();
        
        void Dispatch(IEvent evnt);
    }
    
    /// <summary>
    /// Is contravariant in TEvent, so a processor of IEvent can stand wherever a processor of a
    /// narrower event type, such as AbortEvent, is expected.
    /// </summary>
    public interface IProcessEvent<in TEvent>
            where TEvent : IEvent {
        void ProcessEvent(TEvent eventToProcess);
    }
    
    public interface IState : IDisposable, IProcessEvent<IEvent> {
        string Name {
            get;
        }
        
        IStateMachine StateMachine {
            get;
        }
        
        object Configuration {
            get;
            set;
        }
        
        IComponentChain ComponentChain {
            get;
            set;
        }
        
        event DataEventHandler<IEvent> RequestDispatch;
        
        StateHandleBase StateHandle {
            get;
            set;
        }
        
        IWorkflowLogger WorkflowLogger {
            get;
        }
        
        void Dispatch(IEvent evnt);
    }
    
    internal interface IStateAction {
        void Execute();
    }
    
    internal interface IStateAction<in TInput> {
        void Execute(TInput inputValue);
    }
    
    internal interface IStateFunction<out TResult> {
        TResult Execute();
    }
    
    internal interface IStateFunction<in TInput, out TResult> {
        TResult Execute(TInput inputValue);
    }
    
    /// <summary>
    /// Extends IState, so a whole machine can be used where a single state is expected. SetFinal
    /// takes whether the end is an abort: AbortState passes true and EndState passes false.
    /// </summary>
    public interface IStateMachine : IState, IDisposable, IProcessEvent<IEvent> {
        IState CurrentState {
            get;
        }
        
        System.Collections.ObjectModel.ReadOnlyCollection<IState> StateCollection {
            get;
        }
        
        bool IsFinal {
            get;
        }
        
        bool IsAborted {
            get;
        }
        
        IStateTransitioner Transition {
            get;
            set;
        }
        
        void SetFinal(bool aborted);
        
        void Reset();
        
        TState GetState<TState>()
                where TState : class, IState;
    }
    
    public interface IStateTransitioner {
        void To<TState>()
                where TState : class, IState;
        
        /// <summary>
        /// Overload that passes a configuration object along with the target state type.
        /// </summary>
        void To<TState>(object configuration)
                where TState : class, IState;
    }
    
    public interface IWorkflow : IEventDispatcher, IDisposable {
        IStateMachine StateMachine {
            get;
        }
    }
    
    public interface IWorkflowFactory {
        IPassiveWorkflow CreatePassiveWorkflow(IStateMachine stateMachine);
        IActiveWorkflow CreateActiveWorkflow(IStateMachine stateMachine);
    }
    
    public interface IWorkflowLogger {
        void LogProcessEvent(IEvent evnt);
        void LogStateTransition(IStateMachine stateMachine, IState previousState, IState nextState);
        void LogException(Exception exception);
    }
}
namespace Cynerix.Core.Workflow.Core {
    using Cynerix.Core.Workflow.Contracts;
    
    public delegate void DataCancelEventHandler<T>(object sender, CancelEventArgs<T> e);
    
    public delegate void DataEventHandler<T>(object sender, EventArgs<T> e);
    
    /// <summary>
    /// The numeric values set the ranking in EventQueue: higher numbers are dequeued first.
    /// </summary>
    public enum EventPriority {
        
        Low = 0,
        
        Medium = 1,
        
        High = 2,
    }
}
