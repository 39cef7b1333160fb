/*
 * Passes wireless steel samples for one configured place to a destination action, after adding the
 * current lance position and interpolating against the previous sample. When a module connects,
 * its MAC is remembered. The new-module callback fires only after more than five all-valid samples
 * have arrived. A disconnect for the place calls the module-lost action. Client events are
 * subscribed only by the five-argument InitializeSource, which first fills in the place and
 * callbacks through the shorter overloads.
 */
using System;
using System.Linq;
using Cynerix.MultilabGlobal.Clients.InternalClients;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Instrument;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.Instrument.Component;

namespace Cynerix.MultilabGlobal.Service.Instrument.DataInputSource
{
    internal class SteelDataInputSource : IDataInputSource<InstrumentSample>
    {
        #region Private fields
        private Places _currentPlace;

        private MlgClientWirelessSteel _client;

        private Action<InstrumentSample> _destinationAction;

        private Action<ulong> _newModuleConnectedAction;

        /// <summary>
        /// Starts as a no-op delegate so the field is never null before initialization.
        /// </summary>
        private Action _moduleLost = () => { };

        private bool _newModuleFound;

        private int _newModuleCounter;

        /// <summary>
        /// Holds UInt64.MaxValue until a module connects for this place.
        /// </summary>
        private UInt64 _currentMacId = UInt64.MaxValue;

        private InstrumentSample _previousSample;

        #endregion

        #region IDataInputSource implementation
        public void InitializeSource(DataSourceConfiguration configuration, Action<InstrumentSample> destinationAction, Action<UInt64> newModuleConnectedAction, MlgClientWirelessSteel steelClient, Action moduleLostAction)
        {
            _moduleLost = moduleLostAction;
            _client = steelClient;
            // Place and callbacks are stored before the client events are attached, so an early
            // event already finds a place to compare against.
            InitializeSource(configuration, destinationAction, newModuleConnectedAction);
            _client.NewSampleReceived += NewSampleReceived;
            _client.ModuleConnected += _client_ModuleConnected;
            _client.ModuleDisconnected += _client_ModuleDisconnected;
        }

        public void InitializeSource(DataSourceConfiguration configuration, Action<InstrumentSample> destinationAction, Action<UInt64> newModuleConnectedAction)
        {
            _newModuleConnectedAction = newModuleConnectedAction;
            InitializeSource(configuration, destinationAction);
        }

        public void InitializeSource(DataSourceConfiguration configuration, Action<InstrumentSample> destinationAction)
        {
            _currentPlace = configuration.PlaceConfiguration.PlaceEnumValue;
            _destinationAction = destinationAction;
        }

        public void CleanUpSource()
        {
            if (_client != null)
            {
                _client.NewSampleReceived -= NewSampleReceived;
            }
        }

        private void NewSampleReceived(Places place, InstrumentSample sample)
        {
            if (_currentPlace == place)
            {
                LancePosition lancePosition = LanceInputManager.GetCurrentPosition(_currentPlace);
                sample.LancePosition = lancePosition;

                // The first sample is interpolated with a null previous sample.
                WirelessLancePositionInterpolation interpolation = new WirelessLancePositionInterpolation(_previousSample, sample);
                interpolation.Interpolate();
                _destinationAction(sample);
                _previousSample = sample;

                if (_newModuleFound)
                {
                    if (sample.Values.All(v => v.IsValid))
                    {
                        _newModuleCounter++;
                        // Invalid samples do not reset the count, so the sixth all-valid sample
                        // since the connect triggers the callback, after which the counter starts
                        // over.
                        if (_newModuleCounter > 5)
                        {
                            _newModuleConnectedAction(_currentMacId);
                            _newModuleFound = false;
                            _newModuleCounter = 0;
                        }
                    }
                }
            }
        }

        private void _client_ModuleConnected(Places place, Int64 mac)
        {
            if (_currentPlace == place)
            {
                unchecked
                {
                    // The unchecked cast keeps the bit pattern, so a negative MAC such as -1
                    // becomes UInt64.MaxValue.
                    _currentMacId = (UInt64)mac;
                }
                _newModuleFound = true;
            }
        }

        private void _client_ModuleDisconnected(Places place)
        {
            if (_currentPlace == place)
            {
                _moduleLost();
            }
        }

        #endregion
    }
}
