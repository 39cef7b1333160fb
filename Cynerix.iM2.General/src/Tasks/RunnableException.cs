/*
 * Exception that RunnableTask throws, wrapping failures from OnRun and OnStop under a message
 * naming the task.
 */
using System;

namespace Cynerix.iM2.General.Tasks
{
	/// <summary>
	/// Runnable exception.
	/// </summary>
	[Serializable]
	public class RunnableException : ApplicationException
	{
		public RunnableException() { }
		public RunnableException(string message) : base(message) { }
		public RunnableException(string message, Exception innerException) : base(message, innerException) { }
	}
}
