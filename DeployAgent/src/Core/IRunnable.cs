using System;

namespace DeployAgent.Core
{
    /// <summary>
    /// A named step (package, task or task item) that reports its run through events.
    /// </summary>
    public interface IRunnable : IDisposable
    {
        string Name { get; }
        string Description { get; }

        event EventHandler StartRunning;
        event EventHandler Skipped;
        event EventHandler<StopRunningEventArgs> StopRunning;

        bool ShouldRun();
        void Run();
    }
}
