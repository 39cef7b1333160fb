/*
 * Calls OnTimerEvent periodically on a System.Timers.Timer created in OnRun from TimerDelay and
 * disposed in OnStop. Exceptions from the callback go to OnTimerEventException instead of leaving
 * the timer's thread.
 */
using System;
using System.Collections;
using System.Timers;

namespace Cynerix.iM2.General.Tasks
{
	/// <summary>
	/// Base class for <see cref="System.Timers.Timer"/> based implementation.
	/// </summary>
	public abstract class TimerTask : RunnableTask
	{
		/// <summary>
		/// Read only when OnRun builds the timer, so a change takes effect on the next Run.
		/// </summary>
		public TimeSpan TimerDelay { get; set; }

		private System.Timers.Timer Timer { get; set; }

		public TimerTask()
		{
			TimerDelay = TimeSpan.FromSeconds(1);
		}

		private void Timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			try
			{
				OnTimerEvent();
			}
			catch (Exception exception)
			{
				OnTimerEventException(exception);
			}
		}

		protected abstract void OnTimerEvent();

		protected abstract void OnTimerEventException(Exception exception);

		protected override void OnRun(IDictionary state)
		{
			// System.Timers.Timer repeats by default, so with the one-second default OnTimerEvent
			// fires every 1000 ms.
			Timer = new System.Timers.Timer(TimerDelay.TotalMilliseconds);
			Timer.Elapsed += Timer_Elapsed;
			Timer.Enabled = true;
		}

		protected override void OnStop()
		{
			if (Timer != null)
			{
				Timer.Dispose();
				Timer = null;
			}
		}
	}
}
