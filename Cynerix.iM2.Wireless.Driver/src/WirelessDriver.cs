/*
 * Connects one serial AccessPoint to a ModuleCollection. Incoming messages are split into a
 * command byte and data and routed to the Module for the sender's MAC. Outgoing requests prepend
 * the command code. A newly detected module goes through the current DriverStateBase: in
 * measurement mode this raises a typed event on the module's event queue, and in recovery mode it
 * may become the recovery target. RecoverBrokenModule switches state and PAN id, blocks until a
 * target or a timeout arrives, uploads firmware, and then restores both. CheckStatus re-applies
 * the expected PAN id and rebuilds the access point once if that fails.
 */
using System;
using System.Threading;
using System.Linq;
using Cynerix.iM2.Wireless.Common;
using Cynerix.iM2.Wireless.Common.Communication;
using Cynerix.iM2.Wireless.Common.Modules;
using Cynerix.iM2.Wireless.Driver.Modules;
using Cynerix.iM2.Wireless.CommandParser.Command;
using System.Collections.Generic;
using System.Timers;
using Cynerix.iM2.Wireless.Driver.DriverState;
using Timer = System.Timers.Timer;

namespace Cynerix.iM2.Wireless.Driver
{
    internal class WirelessDriver : IWirelessDriver
    {
        /// <summary>
        /// Set by RecoveryModuleFound or the recovery timer; RecoverBrokenModule waits on it.
        /// </summary>
        private AutoResetEvent _searchForModulesHandle = new AutoResetEvent(false);
        
        public event Action<IGreyModule> NewGreyModule;

        public event Action<IOrangeModule> NewOrangeModule;

        public event Action<IRedModule> NewRedModule;
        
        public event Action<IBlueModule> NewBlueModule;

        public event Action<ICastModule> NewCastModule;

        public event Action<IWirelessSteelModule> NewWirelessSteelModule;

        public event Action<IEnSonicModule> NewEnSonicModule;

        public event Action<ISuperheatLtModule> NewSuperheatLtModule;
        
        public event Action<IScoreboardModule> NewScoreboardModule;
        
        /// <summary>
        /// Starts with an empty delegate so AccessPointFatalExceptionOccured can invoke it without
        /// a null check.
        /// </summary>
        public event Action<Exception> FatalExceptionOccured = delegate { };

        public Guid ID { get; private set; }

        private SerialSettings _serialSettings;
        
        // The driver state is either recovery or measurement
        private DriverStateBase _state;
        private ModuleCollection _modules;
        private AccessPoint _accessPoint;
        // Whence initial dispose called
        private bool _disposed; 

        /// <summary>
        /// Volatile so that a change made on one thread is seen by the recovery guard on another.
        /// </summary>
        private volatile bool _isInRecoveryMode;
        /// <summary>
        /// Written by RecoveryModuleFound on the detection path, read by RecoverBrokenModule after
        /// its wait ends.
        /// </summary>
        private IModule _moduleToRecover;
        private List<ProductIdentifier> _supportedTypes;

        public byte VolatilePanId
        {
            get
            {
                return _accessPoint.GetPanId();
            }
            set
            {
                _accessPoint.SetPanId(value, Memory.Volatile);
            }
        }

        /// <summary>
        /// The getter reads the same current PAN id as VolatilePanId. The setter writes
        /// non-volatile memory only when the value differs from that id.
        /// </summary>
        public byte NonVolatilePanId
        {
            get
            {
                return _accessPoint.GetPanId();
            }
            set
            {
                if (value != NonVolatilePanId)
                {
                    _accessPoint.SetPanId(value, Memory.NonVolatile);
                }
            }
        }

        /// <summary>
        /// Writes to the access point only when the value differs from the one currently read back.
        /// </summary>
        public RandomBackOff RandomBackOff
        {
            get
            {
                return (RandomBackOff)_accessPoint.GetRandomBackOff();
            }
            set
            {
                if (value != RandomBackOff)
                {
                    _accessPoint.SetRandomBackOff((byte)value);
                }
            }
        }

        internal WirelessDriver(SerialSettings serialSettings)
        {
            WirelessLogger.LogMessage(string.Format("Instantiating Wireless Driver class with SerialSettings {0}.", serialSettings.ToString()));

            // The driver starts in measurement mode.
            _state = new DriverMeasurementState();
            ID = Guid.NewGuid();
            // _modules must exist before the access point is created, because HandleResponse
            // indexes into it.
            _modules = new ModuleCollection(this);
            
            _disposed = false;
            // The settings are kept so CheckStatus can build a replacement access point.
            CreateAccessPoint(_serialSettings = serialSettings);
        }

        private void CreateAccessPoint(SerialSettings serialSettings)
        {
            _accessPoint = new AccessPoint(serialSettings, true);
            _accessPoint.MessageReceived += new MessageReceivedHandler(HandleResponse);
            _accessPoint.FatalExceptionOccured += AccessPointFatalExceptionOccured;
        }

        /// <summary>
        /// Called when a module is first detected.
        /// </summary>
        internal void OnNewModule(Module module)
        {
            module.ResetTimesyncDriver();
            // The current state decides whether the module is announced or considered for
            // recovery.
            _state.OnNewModule(module, this);
        }

        /// <summary>
        /// Notifies the user that a new module has been detected
        /// </summary>
        internal void NotifyNewModule(Module module)
        {
            // Checks run in order and stop at the first match; a module of none of these types
            // raises no event.
            if (module is GreyModule)
            {
                InvokeEvent<IGreyModule>(NewGreyModule, module);
            }
            else if (module is OrangeModule)
            {
                InvokeEvent<IOrangeModule>(NewOrangeModule, module);
            }
            else if (module is RedModule) 
            {
                InvokeEvent<IRedModule>(NewRedModule, module);
            }
            else if (module is BlueModule) 
            {
                InvokeEvent<IBlueModule>(NewBlueModule, module);
            }
            else if (module is CastModule)
            {
                InvokeEvent<ICastModule>(NewCastModule, module);
            }
            else if (module is WirelessSteelModule)
            {
                InvokeEvent<IWirelessSteelModule>(NewWirelessSteelModule, module);
            }
            else if (module is EnSonicModule)
            {
                InvokeEvent<IEnSonicModule>(NewEnSonicModule, module);
            }
            else if (module is SuperheatLtModule)
            {
                InvokeEvent<ISuperheatLtModule>(NewSuperheatLtModule, module);
            }
            else if (module is ScoreboardModule)
            {
                InvokeEvent<IScoreboardModule>(NewScoreboardModule, module);
            }
        }

        /// <summary>
        /// The delegate value is captured when the module is announced, so subscribers added later
        /// are not called for it. The null check and the cast to T run later, when the module's
        /// queue executes the action.
        /// </summary>
        private void InvokeEvent<T>(Action<T> handler, Module module) 
        {
            module.EnqueueEvent(o =>
            {
                if (handler != null)
                {
                    handler((T)o);
                }
            }, module);
        }

        internal bool HandleRequest(uint destinationMAC, byte commandCode, byte[] requestData, byte nrOfRetries)
        {
            // The frame is the command code followed by the request data, e.g. code 0x10 with {1,
            // 2} gives {0x10, 1, 2}.
            byte[] data = new byte[] { commandCode }.Concat(requestData).ToArray();
            return _accessPoint.WriteMessage(destinationMAC, data, nrOfRetries);
        }

        private void HandleResponse(int rxRSSI, uint mac, byte[] buffer)
        {
            // The first byte is the command code; an empty buffer would throw here.
            byte commandCode = buffer[0];
            byte[] requestData = buffer.Skip(1).ToArray();
            // Indexing creates a Module for a MAC not seen before, so a reply from any sender has
            // a handler.
            _modules[mac].HandleResponse(new Response(rxRSSI, commandCode, requestData));
        }

        private void AccessPointFatalExceptionOccured(WirelessDriverException ex)
        {
            FatalExceptionOccured(ex);
        }

        internal void SetModuleType(uint mac, Module module)
        {
            // Takes effect only for a MAC already present in the collection.
            _modules[mac] = module;
        }

        public void ChangeToClientMode()
        {
            _accessPoint.Server = false;
        }

        public bool ChangeToServerMode(bool checkForOtherServers)
        {
            // With checkForOtherServers false, server mode is forced. Otherwise it is taken only
            // when the access point reports no other active server. The return value tells whether
            // the switch happened.
            bool changed = !checkForOtherServers || !_accessPoint.OtherServersActive;
            if (changed)
            {
                _accessPoint.Server = true;
            }

            return changed;
        }

        public void CheckStatus(byte expectedPanId, bool isRunningAsServer)
        {
            CheckStatus(expectedPanId, isRunningAsServer, true);
        }

        /// <summary>
        /// Used for recovery. 
        /// </summary>
        private void CheckStatus(byte expectedPanId, bool isRunningAsServer, bool createNewAccessPointOnFailure)
        {
            WirelessLogger.LogMessage(string.Format("Performing status check of access point: expectedPanId={0};isRunningAsServer={1};createNewAccessPointOnFailure={2};",
                expectedPanId, isRunningAsServer, createNewAccessPointOnFailure));
            // If error happens we try to fix it once,
            // we do not want to induce recursion because of persistent error                                            
            try
            {
                var currentPanId = VolatilePanId;
                if (currentPanId != expectedPanId)
                {
                    WirelessLogger.LogMessage(String.Format("Changing pan id from {0} to {1}", currentPanId, expectedPanId));
                    VolatilePanId = expectedPanId;
                    if (isRunningAsServer)
                    {
                        // Server mode is forced again after the PAN change.
                        ChangeToServerMode(false);
                    }
                }
                else
                {
                    WirelessLogger.LogMessage(string.Format("The wireless driver is still operating on Pan ID {0}.", currentPanId));
                }
            }
            catch(Exception ex)
            {
                WirelessLogger.LogException(ex);
                // On the first failure the old access point's handlers are detached, so it no
                // longer calls into this driver, and it is disposed and replaced. The retry passes
                // false, so a second failure propagates instead of recursing again.
                if (createNewAccessPointOnFailure)
                {                    
                    if (_accessPoint != null)
                    {
                        _accessPoint.MessageReceived -= new MessageReceivedHandler(HandleResponse);
                        _accessPoint.FatalExceptionOccured -= AccessPointFatalExceptionOccured;
                        _accessPoint.Dispose();
                    }
                    CreateAccessPoint(_serialSettings);
                    CheckStatus(expectedPanId, isRunningAsServer, false);
                }
                else
                {
                    throw ex;
                }
            }
        }

        public bool IsDisposed
        {
            get
            {
                return _disposed;
            }
        }
       
        public int NumberOfConnectedModules
        {
            get
            {
                // Counts only modules in the Accepted or Stuck state, using a snapshot of the
                // collection.
                return _modules.Modules.Count(m => m.ModuleState == ModuleState.Accepted || m.ModuleState == ModuleState.Stuck);
            }
        }

        public List<LostModuleInformation> LostModules { get; set; }

        /// <summary>
        /// Upload firmware to the single connected module.
        /// </summary>
        public void RecoverBrokenModule(TimeSpan timeout, Dictionary<ProductIdentifier, string> firmwareFiles)
        {
            // Only one recovery may run at a time.
            if (_isInRecoveryMode)
            {
                throw new WirelessDriverException("The driver is already in recovery mode");
            }
            
            // Saved so the finally block can restore it.
            var oldPanId = VolatilePanId;
            // Clears any leftover signal so the wait below needs a fresh one.
            _searchForModulesHandle.Reset();
            // From here on, newly detected modules go to RecoveryModuleFound.
            _state = new DriverRecoveryState();
            WirelessLogger.LogMessage("Driver goes into recovery mode");
            // The dictionary's keys decide which detected product types qualify for recovery.
            _supportedTypes = new List<ProductIdentifier>(firmwareFiles.Keys);
            _isInRecoveryMode = true;
            // The timeout is given in milliseconds.
            Timer timeoutTimer = new Timer(timeout.TotalMilliseconds);
            try
            {                
                // The search runs on PAN id 0.
                VolatilePanId = 0x00;
                timeoutTimer.Elapsed += timeoutTimer_Elapsed;
                timeoutTimer.Start();                
                // Blocks the caller until a supported module is found or the timer fires. On
                // timeout _moduleToRecover stays null and nothing is programmed.
                _searchForModulesHandle.WaitOne();
                if (_moduleToRecover != null)
                {
                    WirelessLogger.LogMessage(string.Format("Start recovery for module {0:X}", _moduleToRecover.MAC));
                    // The firmware file is looked up by the same ProductId that
                    // RecoveryModuleFound checked against the keys.
                    _moduleToRecover.ProgramFirmware(firmwareFiles[_moduleToRecover.ProductId]);
                }
            }
            catch (Exception ex)
            {
                // Failures, including those from ProgramFirmware, are only logged; the caller sees
                // a normal return.
                WirelessLogger.LogException(ex);                
            }
            finally
            {
                // Runs after success, timeout or error: restores the PAN id, clears the target,
                // disposes the timer and returns to measurement mode.
                VolatilePanId = oldPanId;
                _moduleToRecover = null;
                timeoutTimer.Dispose();
                _isInRecoveryMode = false;
                _state = new DriverMeasurementState();
            }
        }

        void timeoutTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            WirelessLogger.LogMessage("Recovery timeout expired");
            (sender as Timer).Elapsed -= timeoutTimer_Elapsed;
            _searchForModulesHandle.Set();
        }

        internal void RecoveryModuleFound(Module module)
        {
            // Unsupported types are only logged and do not end the wait. Each supported module
            // overwrites the target and signals the handle.
            if (_supportedTypes.Contains(module.ProductId))
            {
                WirelessLogger.LogMessage(String.Format("Module {0:X} connected and ready for recovery", module.MAC));
                _moduleToRecover = module;
                _searchForModulesHandle.Set();
            }
            else
            {
                WirelessLogger.LogMessage(String.Format("Module {0:X} connected but the recovery is not supported for type {1}",
                    module.MAC, module.ProductId));
            }
        }
        
        #region ~Dispose paradigm~
        public void Dispose()
        {
            CleanUp(true);
        }

        ~WirelessDriver()
        {
            CleanUp(false);
        }

        /// <summary>
        /// The access point is released before the modules. The finalizer path runs the same
        /// cleanup.
        /// </summary>
        private void CleanUp(bool dispose)
        {
            if (!_disposed)
            {
                if (_accessPoint != null)
                {
                    _accessPoint.Dispose();
                }

                if (_modules != null)
                {
                    _modules.Dispose();
                }

                if (dispose)
                {
                    GC.SuppressFinalize(this);
                }

                _disposed = true;
                WirelessLogger.LogMessage(String.Format("WirelessDriver {0} disposed by {1}", ID, dispose ? "user" : "GC"));
            }
        }
        #endregion
    }
}
