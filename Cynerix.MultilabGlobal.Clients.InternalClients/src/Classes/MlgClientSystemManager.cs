/*
 * Keeps one CjcMonitor per Places value and routes incoming operation arguments to the matching
 * monitor. FillDelegate subscribes handlers to MlgClientOperationsAll and registers interest in
 * the argument types they use. CJC readings go to the monitor's NewCjc, and a wireless module
 * going offline resets that place's monitor so it holds no stale state. Dispose disposes every
 * monitor and empties the map.
 */
using System;
using Cynerix.MultilabGlobal.Clients.Classes.Base;
using Cynerix.MultilabGlobal.Clients.InternalClients;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Clients.Classes
{
    public class MlgClientSystemManager : MlgAssyncClientBase
    {
        private bool disposed = false;
        /// <summary>
        /// Filled with every Places value in the constructor and emptied on Dispose.
        /// </summary>
        private readonly SerializableDictionary<Places, CjcMonitor> _cjcMonitors=new SerializableDictionary<Places, CjcMonitor>();

        /// <summary>
        /// A new Guid for each instance.
        /// </summary>
        public Guid uniqueClientGuid = Guid.NewGuid();

        #region [ Ctor ]

        public MlgClientSystemManager()
        {
            //fill cjc monitors
            foreach (Places place in Enum.GetValues(typeof(Places)))
            {
                // One monitor per enum value, so lookups for any defined place find an entry until
                // Dispose clears the map.
                _cjcMonitors.Add(place, new CjcMonitor(place));
            }
        }

        #endregion

        #region [ Dispose ]

        protected override void Dispose(bool disposing)
        {

            if (!disposed)
            {
                // Monitors are disposed only on an explicit Dispose; on the finalizer path they
                // may already have been finalized themselves.
                if (disposing)
                {
                    //dispose children
                    foreach (var monitor in _cjcMonitors.Values)
                    {
                        monitor.Dispose();
                    }
                    _cjcMonitors.Clear();
                }
                disposed = true;
            }
            // The base class is called on every call, including repeated ones, and relies on its
            // own flag.
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Handlers added to MlgClientOperationsAll can receive arguments of any type, so each
        /// handler checks the argument's type itself.
        /// </summary>
        protected override void FillDelegate()
        {
            base.FillDelegate();

            // BroadCast all Observers function all instruments
            this.MlgClientOperationsAll += ScanEthercat;
            this.RegisterInterest(typeof(MlgOperationArgumentScanEthercat));

            //check cjc values to get a reliable reading of incubator
            MlgClientOperationsAll += NewCJC;
            RegisterInterest(typeof (MlgOperationArgumentCjcReceived));

            //CjcMonitor could become stale if we lose connection
            MlgClientOperationsAll += ModuleGoesToSleep;
            RegisterInterest(typeof(MlgOperationArgumentWirelessModuleState));

        }

        private void ModuleGoesToSleep(MlgOperationArgumentBase arg)
        {
            if (arg == null) return;
            if (arg is MlgOperationArgumentWirelessModuleState)
            {
                var package = arg as MlgOperationArgumentWirelessModuleState;
                // Only Offline resets the monitor; other states leave its readings in place.
                if (package.State == WirelessPlaceState.Offline)
                {
                    if (_cjcMonitors.ContainsKey(package.Place))
                        _cjcMonitors[package.Place].ResetState();
                }
            }
        }

        private void ScanEthercat(MlgOperationArgumentBase arg)
        {
            if (arg == null) return;
        }

        private void Test(MlgOperationArgumentBase arg)
        {

            if (arg == null) return;

        }

        private void NewCJC(MlgOperationArgumentBase arg)
        {

            if (arg == null) return;
            if (arg is MlgOperationArgumentCjcReceived)
            {
                var cjcReceivedArgs = (MlgOperationArgumentCjcReceived)arg;
                // Indexes without ContainsKey, so a reading for a place with no entry, such as
                // after Dispose, throws KeyNotFoundException.
                _cjcMonitors[cjcReceivedArgs.Place].NewCjc(cjcReceivedArgs);
            }
        }
    }
}
