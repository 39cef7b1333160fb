using System.Threading.Tasks;

namespace Cynerix.Core.Protocols.Rvp
{
    /// <summary>
    /// Supplies one finished Task that every caller shares. It is built once in the static
    /// constructor from a TaskCompletionSource whose result is set to 0.
    /// </summary>
    public static class TaskExtensions
    {
        private static readonly TaskCompletionSource<int> _completedTask;

        static TaskExtensions()
        {
            _completedTask = new TaskCompletionSource<int>();
            _completedTask.SetResult(0);
        }

        /// <summary>
        /// Returns an already finished task.
        /// </summary>
        public static Task CompletedTask { get { return _completedTask.Task; } }
    }
}
