using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.ExceptionServices;

namespace Cynerix.iM2.General
{
	/// <summary>
	/// Collects the failures of several steps, so the caller can throw them together or throw the
	/// first one as the root cause.
	/// </summary>
	[Serializable]
	public class AggregateException : Exception
	{
		private readonly List<Exception> _exceptions = new List<Exception>();

		public AggregateException()
			: base("One or more errors occurred.")
		{
		}

		public ReadOnlyCollection<Exception> ReadOnlyExceptions
		{
			get { return _exceptions.AsReadOnly(); }
		}

		public void AddException(Exception exception)
		{
			_exceptions.Add(exception);
		}

		public static void Throw(AggregateException exceptions)
		{
			throw exceptions;
		}

		/// <summary>
		/// Rethrows the first collected exception with its original stack trace.
		/// </summary>
		public static void ThrowRootCause(AggregateException exceptions)
		{
			ExceptionDispatchInfo.Capture(exceptions.ReadOnlyExceptions[0]).Throw();
		}
	}
}
