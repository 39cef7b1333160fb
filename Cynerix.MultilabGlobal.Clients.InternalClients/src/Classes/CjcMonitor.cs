using System;
using System.Collections.Generic;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.SystemManagement.ActualComponents;

namespace Cynerix.MultilabGlobal.Clients.Classes
{
    /// <summary>
    /// Judges the cold junction readings of one place: the CJC counts as operational once the last
    /// readings are valid and agree within a band; an invalid reading makes it faulty at once. Every change
    /// of that state is published as a system component update (SystemComponentStateManager keeps it).
    /// </summary>
    public class CjcMonitor : IDisposable
    {
        /// <summary>Readings needed before the CJC can count as stable.</summary>
        public const int StableReadings = 5;

        /// <summary>Largest spread (°C) of the last readings that still counts as stable.</summary>
        public const double MaximumSpread = 1.0;

        private readonly Places _place;
        private readonly Queue<double> _readings = new Queue<double>();
        private SystemComponentState _state = SystemComponentState.Undefined;

        public CjcMonitor(Places place)
        {
            _place = place;
        }

        public SystemComponentState State
        {
            get { lock (_readings) return _state; }
        }

        public void NewCjc(MlgOperationArgumentCjcReceived cjc)
        {
            SystemComponentState state;
            lock (_readings)
            {
                if (!cjc.IsValid || double.IsNaN(cjc.CjcTemp))
                {
                    _readings.Clear();
                    state = SystemComponentState.FaultyState;
                }
                else
                {
                    _readings.Enqueue(cjc.CjcTemp);
                    while (_readings.Count > StableReadings)
                        _readings.Dequeue();
                    if (_readings.Count < StableReadings)
                        state = SystemComponentState.Indeterminable;
                    else
                        state = _readings.Max() - _readings.Min() <= MaximumSpread ? SystemComponentState.Operational : SystemComponentState.FaultyState;
                }
            }
            SetState(state);
        }

        /// <summary>Forgets the readings (e.g. the wireless module went offline): the state is undefined again.</summary>
        public void ResetState()
        {
            lock (_readings)
                _readings.Clear();
            SetState(SystemComponentState.Undefined);
        }

        private void SetState(SystemComponentState state)
        {
            lock (_readings)
            {
                if (state == _state)
                    return;
                _state = state;
            }
            MlgClientManager.Instance.Execute(new MlgOperationArgumentSystemComponentStateUpdate { Component = new CJC(_place, state) });
        }

        public void Dispose()
        {
            lock (_readings)
                _readings.Clear();
        }
    }
}
