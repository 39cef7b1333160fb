/*
 * Holds the instrument's global state in a singleton and applies the side effects of changing it.
 * It also keeps per-place stopwatches that measure time between measurements.
 * InstrumentStateChange rejects every state except Reset and Normal unless both places report
 * probe type 'N'. It then stores the state and action key, reconfigures place takeover and the ADS
 * command flags only when the state actually changes, and always broadcasts the state to clients.
 * The timer methods share a lock.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Cynerix.iM2.General.Utils;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Clients.InternalClients;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Instrument.State;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Status;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.Instrument.Instrument;

namespace Cynerix.MultilabGlobal.Service.Instrument
{
    public class InstrumentStateManager
    {
        /// <summary>
        /// Nested's static field is created on first access, and the runtime's type initialization
        /// makes that creation happen once.
        /// </summary>
        public static InstrumentStateManager Instance => Nested.factory;

        /// <summary>
        /// These volatile fields are written without a lock, so readers on other threads see the
        /// latest value.
        /// </summary>
        public volatile InstrumentState CurrentInstrumentState;
        public volatile string CurrentAction = string.Empty;

        private LockingObject _mitLocker = new LockingObject();
        /// <summary>
        /// Holds Place1 and Place2 only after the first StartMeasurementIntervalTimers call; before
        /// that, every lookup misses.
        /// </summary>
        private Dictionary<Places, Stopwatch> _measurementIntervalTimers = new Dictionary<Places, Stopwatch>();

        public void StartMeasurementIntervalTimers()
        {
            lock (_mitLocker)
            {
                // A new timer replaces the one of an earlier start, so the timers start again after
                // a stop.
                _measurementIntervalTimers[Places.Place1] = new Stopwatch();
                _measurementIntervalTimers[Places.Place2] = new Stopwatch();

                // ToList copies the values, so the stopwatches are started from a snapshot of the
                // dictionary.
                _measurementIntervalTimers.Values.ToList().ForEach(s => s.Start());
            }
        }

        public void StopMeasurementIntervalTimers()
        {
            lock (_mitLocker)
            {
                // Stop pauses each stopwatch; Elapsed keeps its value until a restart or a new
                // start.
                _measurementIntervalTimers.Values.ToList().ForEach(s => s.Stop());
            }
        }

        public void ResetMeasurementIntervalTimer(Places place)
        {
            lock (_mitLocker)
            {
                if (_measurementIntervalTimers.ContainsKey(place))
                    _measurementIntervalTimers[place].Restart();
            }
        }

        public System.TimeSpan GetMeasurementInterval(Places place)
        {
            lock (_mitLocker)
            {
                if (_measurementIntervalTimers.ContainsKey(place))
                    return _measurementIntervalTimers[place].Elapsed;
            }

            // Places without a timer report an interval of zero.
            return System.TimeSpan.FromTicks(0);
        }


        public void InstrumentStateChange(InstrumentState state, string actionKey = "")
        {
            switch (state)
            {
                case InstrumentState.Reset:
                case InstrumentState.Normal:
                    break;
                default:
                    // Throws before any state is stored, so a rejected change leaves the current
                    // state and action untouched.
                    if (StatusWord.Instance.GetValue<char>(Places.Place1, StatusWord.ProbeTypeCharSection) !=
                        'N'
                        || StatusWord.Instance.GetValue<char>(Places.Place2,
                            StatusWord.ProbeTypeCharSection) != 'N')
                        throw new InvalidHardwareState("NoProbeAllowed");
                    break;
            }


            // Compared before the overwrite; setting the same state again triggers no takeover or
            // flag changes.
            var stateChanged = CurrentInstrumentState != state;
            CurrentInstrumentState = state;
            CurrentAction = actionKey;


            if (stateChanged)
                LockSystem(state);

            // Sent on every call, even when the state is unchanged, so clients also receive new
            // action keys.
            MlgClientManager.Instance.Execute(new MlgOperationArgumentSystemState {CurrentState = state, ActionKey = actionKey});
        }


        /// <summary>
        /// Reset has no case here, so switching to Reset leaves takeover and flags as they were.
        /// </summary>
        private void LockSystem(InstrumentState state)
        {
            switch (state)
            {
                case InstrumentState.Normal:
                    Instrument.Instrument.Instance.ReleaseManualTakeOverPlace(Places.Place1);
                    Instrument.Instrument.Instance.ReleaseManualTakeOverPlace(Places.Place2);
                    AdsCommandWriter.HardwareInExternalControl = false;
                    AdsCommandWriter.InstrumentIsInNormalState = true;
                    break;
                // ManualControl does not touch HardwareInExternalControl, so moving from
                // ExternalControl keeps it true.
                case InstrumentState.ManualControl:
                    Instrument.Instrument.Instance.ManualTakeOverPlace(Places.Place1);
                    Instrument.Instrument.Instance.ManualTakeOverPlace(Places.Place2);
                    AdsCommandWriter.InstrumentIsInNormalState = false;
                    break;
                case InstrumentState.ExternalControl:
                    Instrument.Instrument.Instance.ManualTakeOverPlace(Places.Place1);
                    Instrument.Instrument.Instance.ManualTakeOverPlace(Places.Place2);
                    AdsCommandWriter.HardwareInExternalControl = true;
                    AdsCommandWriter.InstrumentIsInNormalState = false;
                    break;
            }
        }


        /// <summary>
        /// Holds the singleton instance.
        /// </summary>
        private class Nested
        {
            internal static readonly InstrumentStateManager factory = new InstrumentStateManager();
        }
    }
}
