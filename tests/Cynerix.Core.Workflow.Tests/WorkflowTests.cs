using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Cynerix.Core.Workflow;
using Cynerix.Core.Workflow.Contracts;
using Cynerix.Core.Workflow.Core;
using Xunit;

public class WorkflowTests
{
    public class Go : IEvent
    {
        public EventPriority Priority => EventPriority.Medium;
    }

    public class Unhandled : IEvent
    {
        public EventPriority Priority => EventPriority.Medium;
    }

    public class Machine : StateMachineBase
    {
        public readonly List<string> Log = new List<string>();

        public Machine()
        {
            Register(new First(this));
            Register(new Second(this));
        }
    }

    public class First : StateBase<Machine>, IProcessEvent<Go>
    {
        public First(Machine machine) : base(machine) { }

        protected override void OnEnter() => StateMachine.Log.Add("enter First");

        protected override void OnExit() => StateMachine.Log.Add("exit First");

        /// <summary>
        /// "cfg" becomes Second's Configuration, which its OnEnter writes into the log.
        /// </summary>
        public void ProcessEvent(Go eventToProcess) => StateMachine.Transition.To<Second>("cfg");
    }

    public class Second : StateBase<Machine>
    {
        public Second(Machine machine) : base(machine) { }

        protected override void OnEnter() => StateMachine.Log.Add("enter Second " + Configuration);

        protected override void OnExit() => StateMachine.Log.Add("exit Second");
    }

    /// <summary>
    /// The passive and the active workflow must give the same states and the same log.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void MovesThroughItsStatesOnEventsAndEndsOnAbort(bool active)
    {
        var machine = new Machine();
        // The starting state is set before any workflow exists, yet "enter First" must still be
        // the first log entry.
        machine.Transition.To<First>();
        var factory = new WorkflowFactory();
        IWorkflow workflow = active ? factory.CreateActiveWorkflow(machine) : factory.CreatePassiveWorkflow(machine);

        // Events travel as IEvent; each reaches the handler for its runtime type, or none.
        workflow.Dispatch(new Unhandled());
        workflow.Dispatch(new Go());
        workflow.Run();
        // Polled, since the move to Second need not be done by the time Run returns.
        Assert.True(SpinWait.SpinUntil(() => machine.CurrentState is Second, 5000));

        // Dispose runs on a task, so a hang fails the test after five seconds instead of stalling
        // it.
        Assert.True(Task.Run(workflow.Dispose).Wait(5000));
        Assert.True(workflow.IsAborted);
        Assert.True(machine.IsFinal && machine.IsAborted);
        // The log proves the order: First exits before Second enters, and the abort on Dispose
        // exits Second.
        Assert.Equal(new[] { "enter First", "exit First", "enter Second cfg", "exit Second" }, machine.Log);
    }
}
