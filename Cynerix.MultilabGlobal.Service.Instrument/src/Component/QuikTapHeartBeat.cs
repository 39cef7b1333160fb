/*
 * Toggles a heartbeat bit in the status byte every 500 ms on a background task and sends the
 * resulting status word change for Place1 to clients. Start does nothing while a token source
 * exists. Stop cancels and disposes the source and clears it, so a later Start launches a new
 * loop.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Status;

namespace Cynerix.MultilabGlobal.Service.Instrument.Component
{
    public class QuikTapHeartBeat
    {
        private readonly TimeSpan _interval = TimeSpan.FromMilliseconds(500);
        private CancellationTokenSource _cts;


        public void Start()
        {
            if (_cts != null)
                return;

            _cts = new CancellationTokenSource();

            // The loop runs on the thread pool and is not awaited; Start returns at once.
            Task.Run(() => Run(_cts.Token));
        }


        public void Stop()
        {
            if (_cts == null) return;

            // Cancelling wakes Task.Delay with a TaskCanceledException, which ends the running
            // loop.
            _cts?.Cancel();
            _cts?.Dispose();
            _cts = null;
        }


        private async Task Run(CancellationToken cancellationToken)
        {
            while (cancellationToken.IsCancellationRequested == false)
            {
                QuikTapStatusByte.Instance.ToggleHeartBeat();
                var argument = StatusWord.StatusWordChanged(Places.Place1);
                MlgClientManager.Instance.Execute(argument);
                // Each pass toggles, sends, then waits, so the first beat is sent immediately on
                // Start.
                await Task.Delay(_interval, cancellationToken);
            }
        }
    }
}
