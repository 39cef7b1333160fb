using System;

namespace Cynerix.Core.Workflow.Core
{
    /// <summary>
    /// A simple definition of an EventArgs with a generic data member.
    /// </summary>
    /// <typeparam name="T">The type of the data member to carry with the event.</typeparam>
    public class EventArgs<T> : EventArgs
    {
        /// <summary>
        /// constructor...
        /// </summary>
        /// <param name="data"></param>
        public EventArgs(T data)
        {
            // Set only here, so Data stays fixed for the lifetime of the event args.
            this.Data = data;
        }

        /// <summary>
        /// Gets or sets the data member.
        /// </summary>
        public T Data { get; private set; }
    }
}
