/*
 * Sends ping requests for one place on a dedicated thread while activated, reporting each success
 * and a final failure to the place process. Activation reads the place's ping interval, and if it
 * is zero or less it skips pinging and reports success at once. Deactivation cancels the token
 * that the thread watches. The loop ends on cancellation or on any exception, then, unless a newer
 * activation has installed a different token, deactivates and reports failure.
 */
using Cynerix.Core.Protocols.Rvp.Commands.V2;
using Cynerix.Core.Protocols.Rvp.Generation.V2.Workflow.Place.Workflow;
using Cynerix.Core.Protocols.Rvp.Utilities;
using Cynerix.Core.Workflow;
using System;
using System.Diagnostics;
using System.Threading;
namespace Cynerix.Core.Protocols.Rvp.Generation.V2.Workflow.Components
{
	internal class Pinger : ComponentBase
	{
		private readonly IPlaceProcess _placeProcess;

		private CancellationTokenSource _cts;

		private TimeSpan _pingInterval;

		private TimeSpan _pingWaitInterval;

		public byte PlaceId
		{
			get;
		}

		internal Thread PingTask
		{
			get;
			private set;
		}

		public Pinger(IPlaceProcess placeProcess, byte placeId)
		{
			_placeProcess = placeProcess;
			PlaceId = placeId;
		}

		protected override void OnActivate()
		{
			RvpConfiguration.Place pc = _placeProcess.PlaceConfiguration;
			if (pc.PingInterval <= TimeSpan.Zero)
			{
				_placeProcess.RvpLogger.LogData(TraceEventType.Information, "Pinging will not be executed for place " + pc.Information.Name + " because provided interval parameter is too low.");
				_placeProcess.HandleInternalPingSuccess();
				return;
			}
			_pingInterval = pc.PingInterval;
			// Short intervals are raised to 500 ms, so 200 ms becomes 500 ms.
			if (_pingInterval < TimeSpan.FromMilliseconds(500.0))
			{
				_pingInterval = TimeSpan.FromMilliseconds(500.0);
				_placeProcess.RvpLogger.LogData(TraceEventType.Information, $"Ping interval for place {pc.Information.Name} set to {_pingInterval} because {pc.PingInterval} is too low.");
			}
			// Each reply is awaited for at most 2 seconds.
			_pingWaitInterval = TimeSpan.FromSeconds(2.0);
			_cts = new CancellationTokenSource();
			PingTask = new Thread(PerformPinging);
			PingTask.Start();
		}

		protected override void OnDeactivate()
		{
			_cts?.Cancel();
			_cts?.Dispose();
			_cts = null;
		}

		private void PerformPinging()
		{
			Stopwatch stopwatch = new Stopwatch();
			// Captured locally so the loop keeps watching this activation's token even after
			// OnDeactivate clears the field or a later activation replaces it.
			CancellationTokenSource cts = _cts;
			while (cts != null && !cts.IsCancellationRequested)
			{
				stopwatch.Restart();
				try
				{
					_placeProcess.CommandExecutor.SendRequest<PingReplyCommand>(new PingCommand(PlaceId), _pingWaitInterval);
					_placeProcess.HandleInternalPingSuccess();
					// Sleeps only the rest of the interval: with a 1 s interval and a 300 ms round
					// trip it waits 700 ms, and a round trip longer than the interval starts the
					// next ping at once.
					TimeSpan timeSpan = _pingInterval - stopwatch.Elapsed;
					if (timeSpan > TimeSpan.Zero)
					{
						ThreadExtensions.Sleep(timeSpan, cts.Token);
					}
				}
				catch
				{
					// Any exception from the request, the success handler or the sleep ends the
					// loop.
					break;
				}
			}
			// A cleared field or this thread's own token still being current means no newer
			// activation exists; a different token means another thread owns pinging, so this one
			// exits without reporting.
			if (_cts == null || _cts == cts)
			{
				Deactivate();
				_placeProcess.HandleInternalPingFailed();
			}
		}
	}
}
