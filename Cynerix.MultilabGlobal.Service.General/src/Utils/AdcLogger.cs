/*
 * Formats ADC hardware messages and hands them to the shared MlgLogger instance with an "** ADC: "
 * prefix, under the Hardware category at developer-debug priority.
 */
using System.Diagnostics;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Service.General.Utils
{
	public static class AdcLogger
	{
		public static void Log(string format, object arg0, params object[] args)
		{
			// A null params array gives a one-slot array holding only arg0; e.g. Log("{0}-{1}", 5,
			// 7) formats "5-7".
			var allArgs = new object[(args == null ? 0 : args.Length) + 1];
			allArgs[0] = arg0;
			if (args != null)
			{
				args.CopyTo(allArgs, 1);
			}
			Log(string.Format(format, allArgs));
		}

		public static void Log(string message)
		{
			MlgLogger.Instance.WriteLogEntryAssync(
				string.Format("** ADC: {0}", message),
				CategorySource.Hardware,
				TraceEventType.Information,
				PriorityFilter.DeveloperDebug);
		}
	}
}
