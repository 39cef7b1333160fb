/*
 * Switches the instrument to a stored settings version and then brings data acquisition, field-bus
 * links and client applications in line with it. The name-based entry points find a SettingPreset
 * by name and hand its VersionSetId to Activate(int), which does the work behind a guard so only
 * one activation runs at a time and only from the Normal instrument state. Activate(int) applies
 * the set, waits for both places to leave their yellow and red sections, stops probe detection,
 * and compares configuration read before and after reloading the configurator. That comparison
 * picks a full Beckhoff restart, a DAQ reset or a plain ADC reconfiguration. Place, display and
 * preset changes are then broadcast to clients, and once the guard is passed the state is returned
 * to Normal and the guard cleared on every exit.
 */
using Cynerix.iM2.General.Utils;
using Cynerix.MultilabGlobal.Ads;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Clients.InternalClients;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Fault;
using Cynerix.MultilabGlobal.Service.General.Instrument.State;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.Instrument.Instrument;
using Cynerix.iM2.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;

namespace Cynerix.MultilabGlobal.Service.Instrument.Component
{
    /// <summary>
    /// Utility class to activate a settings set
    /// </summary>
    public static class VersionSetActivator
    {
        /// <summary>
        /// Guard flag for Activate(int). It is tested and set inside a lock on the class type but
        /// cleared in a finally block without the lock. Being volatile, that clearing write is seen
        /// by the next caller's check.
        /// </summary>
        private static volatile bool _activationInProgress = false;

        /// <summary>
        /// Activates the setting preset
        /// </summary>
        /// <param name="versionId">The <see cref="SettingsVersion"/> id</param>
        public static void ActivateSettingPreset(int versionId)
        {
            // The whole preset list is loaded so that the complete list, not only the matching
            // entries, can be sent to clients as PresetChanged.
            List<SettingPreset> allPresets = SettingPreset.SelectAll();

            foreach(SettingPreset preset in allPresets)
            {
                // Each preset with this version id gets IsActive = true. Presets with another id
                // keep whatever IsActive value they were loaded with, because this loop never
                // writes false.
                if(preset.VersionSetId == versionId)
                {
                    preset.IsActive = true;
                }
            }

            // Broadcasts the full list through the client manager, so receivers see every preset's
            // flag in one message.
            MlgClientManager.Instance.Execute(new MlgOperationArgumentSettingPreset()
            {
                PresetChanged = allPresets
            });
        }

        /// <summary>
        /// Activates a setting preset async
        /// </summary>
        /// <param name="preset">The preset name</param>
        public static void ActivateAndUpdatePresetsAsync(string preset)
        {
            // Returns at once and runs the activation on a thread-pool thread, with the preset
            // name passed as the work item's state argument. Every exception is caught and logged
            // inside the delegate, so none escapes the pool thread and the caller gets no error
            // back.
            ThreadPool.QueueUserWorkItem(delegate (object arg)
            {
                try
                {
                    string presetName = (string)arg;
                    // string.Equals is an ordinal, case-sensitive comparison, so "Steel" does not
                    // match "steel". If several presets share a name, the first in SelectAll order
                    // is used.
                    SettingPreset set = SettingPreset.SelectAll().FirstOrDefault((SettingPreset item) => string.Equals(item.Name, presetName));
                    //Check if this is the current version
                    int currentVersionId = SettingsVersion.GetCurrentVersionId();

                    // An unknown name is only logged at Information level and the work item ends;
                    // unlike Activate(string), nothing is thrown.
                    if (set == null)
                    {
                        MlgLogger.Instance.WriteLogEntryAssync("Preset with name '" + presetName + "' not found",
                            CategorySource.Hardware, System.Diagnostics.TraceEventType.Information, PriorityFilter.ApplcationHardwareSpecificSystemConfigSetupDefineSequence);
                        return;
                    }

                    // Skips activation when the preset's version is already current. For example,
                    // if preset "A" has VersionSetId 5 and GetCurrentVersionId returns 5, nothing
                    // is restarted and no preset flags are broadcast.
                    if (set.VersionSetId == currentVersionId)
                    {
                        MlgLogger.Instance.WriteLogEntryAssync("Preset with name '" + presetName + "' already active",
                            CategorySource.Hardware, System.Diagnostics.TraceEventType.Information, PriorityFilter.ApplcationHardwareSpecificSystemConfigSetupDefineSequence);
                        return;
                    }

                    //Activate the set for the preset
                    MlgLogger.Instance.WriteLogEntryAssync("Activating preset '" + presetName + "'",
                        CategorySource.Hardware, System.Diagnostics.TraceEventType.Information, PriorityFilter.ApplcationHardwareSpecificSystemConfigSetupDefineSequence);
                    // Activate(string) looks the preset up by name a second time and passes true,
                    // so the preset flags are broadcast after the settings are applied. Faults
                    // such as Occupied or WaitForIdleFailure land in the catch below and are only
                    // logged.
                    Activate(presetName, true);
                }
                catch (Exception e)
                {
                    // The state argument is cast again here because presetName is scoped to the
                    // try block.
                    MlgLogger.Instance.WriteLogEntryAssync(e, "failure activating preset: " + (string)arg, 
                        System.Diagnostics.TraceEventType.Error, PriorityFilter.SetupUpdateDAQ);
                }
            }, preset);
        }

        /// <summary>
        /// Activates a preset
        /// </summary>
        /// <param name="preset">The preset name</param>
        public static void Activate(string preset, bool updatePresetName = true)
        {
            //Get the version id for the preset
            SettingPreset set = SettingPreset.SelectAll().FirstOrDefault((SettingPreset item) => string.Equals(item.Name, preset));

            // A missing preset is reported to the caller as an ArgumentException, before any
            // locking or state change happens.
            if (set == null)
            {
                throw new ArgumentException("there is no settings available for preset " + preset);
            }

            // Passes false for forceBeckhofReInit, so a Beckhoff restart happens only when the
            // comparison in Activate(int) finds a change.
            Activate(set.VersionSetId, false);

            // Runs only after Activate(int) returned normally, because any fault from it
            // propagates first. The preset flags therefore never report a set that failed to
            // activate.
            if(updatePresetName)
            {
                ActivateSettingPreset(set.VersionSetId);
            }
        }

        /// <summary>
        /// Activates the settings for a <see cref="SettingsVersion"/>
        /// </summary>
        /// <param name="versionId">The <see cref="SettingsVersion"/> id</param>
        public static void Activate(int versionId, bool forceBeckhofReInit = false)
        {
            // Logged before the guard, so denied attempts are recorded too.
            WirelessConnectionLogger.LogMessage("Activating settings", System.Diagnostics.TraceEventType.Information);

            // The check and the set of the flag form one atomic step under the lock. The lock is
            // released before the long work below, so a second caller gets an Occupied fault at
            // once instead of waiting.
            lock (typeof(VersionSetActivator))
            {
                if (_activationInProgress)
                {
                    // ServiceFaultType.Occupied lets the caller tell a concurrent activation apart
                    // from a busy instrument.
                    throw new FaultException<ServiceFault>(new ServiceFault("activation denied: another activation is in progress",
                        ServiceFaultType.Occupied));
                }

                // Activation is refused unless the instrument is in Normal state. The flag has not
                // been set yet, so this throw leaves nothing to clean up.
                if (InstrumentStateManager.Instance.CurrentInstrumentState != InstrumentState.Normal)
                {
                    throw new FaultException<ServiceFault>(new ServiceFault("activation denied: the server is busy", ServiceFaultType.WaitForIdleFailure));
                }

                // From here on the outer finally is responsible for clearing this flag.
                _activationInProgress = true;
            }

            // The QuikTap heartbeat is stopped before the try. It is started again only at the end
            // of the try, and only when place 1 is in QuikTap mode.
            Instrument.Instrument.Instance.QuikTapHeartBeat.Stop();
            // Tracks whether probe detection is still on. It becomes false once both detectors are
            // deactivated, and it decides whether they are reactivated at the end.
            bool daqRunning = true;

            try
            {
                // ManualControl holds the instrument out of Normal state while settings change;
                // the finally block restores Normal.
                InstrumentStateManager.Instance.InstrumentStateChange(InstrumentState.ManualControl, "activationset");
                // The ExecutionLogger is disposed when the using block ends, after the final
                // probe-detector step and before the QuikTap check.
                using (new ExecutionLogger("Activate Set", CategorySource.Hardware))
                {
                    try
                    {
                        //Activate the set version
                        SettingsDetails.ActivateSet(versionId);
                    }
                    catch (Exception e)
                    {
                        // Each stage below wraps its exception in a FaultException with its own
                        // ServiceFaultType, here ActivateSetFailure, so the caller can tell which
                        // stage failed.
                        MlgLogger.Instance.WriteLogEntryAssync(e, "failure activating set",
                            System.Diagnostics.TraceEventType.Error, PriorityFilter.SetupUpdateDAQ);
                        throw new FaultException<ServiceFault>(new ServiceFault(e.Message, ServiceFaultType.ActivateSetFailure));
                    }

                    //wait until cycle overlay is done
                    try
                    {
                        // Polls every 200 ms until the yellow and red section bits of both places
                        // are all false. There is no timeout: if place 2 stays in its red section,
                        // the loop keeps waiting.
                        while (General.Status.StatusWord.Instance.GetValue<bool>(Places.Place1, General.Status.StatusWord.YellowSection) ||
                           General.Status.StatusWord.Instance.GetValue<bool>(Places.Place1, General.Status.StatusWord.RedSection) ||
                           General.Status.StatusWord.Instance.GetValue<bool>(Places.Place2, General.Status.StatusWord.YellowSection) ||
                            General.Status.StatusWord.Instance.GetValue<bool>(Places.Place2, General.Status.StatusWord.RedSection)
                            )
                        {
                            Thread.Sleep(200);
                        }
                    }
                    catch (Exception e)
                    {
                        MlgLogger.Instance.WriteLogEntryAssync(e, "failure waiting for idle",
                            System.Diagnostics.TraceEventType.Error, PriorityFilter.SetupUpdateDAQ);
                        // A failure while polling is reported as Recoverable.
                        throw new FaultException<ServiceFault>(new ServiceFault(e.Message, ServiceFaultType.Recoverable));
                    }

                    try
                    {
                        //notify applications
                        if (Instrument.Instrument.Instance.Applications.ContainsKey(Places.Place1))
                        {
                            // Only places with a registered application are notified, so an
                            // instrument with one configured place skips the other.
                            Instrument.Instrument.Instance.Applications[Places.Place1].NewSetActivating();
                        }

                        if (Instrument.Instrument.Instance.Applications.ContainsKey(Places.Place2))
                        {
                            Instrument.Instrument.Instance.Applications[Places.Place2].NewSetActivating();
                        }

                        // The null-conditional skips probe-detector deactivation when no Factory
                        // exists, and daqRunning still becomes false below.
                        Instrument.Instrument.Instance.Factory?.DeactivateProbeDetector(Places.Place1);
                        Instrument.Instrument.Instance.Factory?.DeactivateProbeDetector(Places.Place2);

                        // Reached only if both notifications and both deactivations succeeded; an
                        // earlier exception leaves daqRunning true.
                        daqRunning = false;
                    }
                    catch (Exception e)
                    {
                        MlgLogger.Instance.WriteLogEntryAssync(e, "failure stopping DAQ",
                            System.Diagnostics.TraceEventType.Error, PriorityFilter.SetupUpdateDAQ);
                        // Failures while notifying or stopping detection are reported as
                        // BeckhoffError.
                        throw new FaultException<ServiceFault>(new ServiceFault(e.Message, ServiceFaultType.BeckhoffError));
                    }

                    // These locals are declared outside the try blocks because the later
                    // comparison, restart and dispatch blocks all read them.
                    List<DataSourceConfiguration> oldConfig = null;
                    List<Communication> oldCommunicationList = null;
                    List<DataSourceConfiguration> newConfig = null;
                    List<Communication> newCommunicationList = null;
                    bool configAreEqual = false;
                    bool stationIdChanged = false;
                    bool stationIdChanged2 = false;
                    bool ethernetIpChanged = false;
                    bool ethernetIpActive = false;
                    bool modbusTcpChanged = false;
                    bool modbusTcpActive = false;
                    bool contactMemoryActive = false;

                    //stop old instance + create new one
                    try
                    {
                        //to avoid stopping twice when no change is made, we have to cache the old config first

                        SystemConfigurator.Instance.GetParameterValue<int>(Places.Place1, ParameterName.Burnout);
                        SystemConfigurator.Instance.GetParameterValue<int>(Places.Place2, ParameterName.Burnout);

                        // The contact-memory flag is captured before CacheAll so it can be
                        // compared with the reloaded value when deciding whether level-two
                        // managers must restart.
                        contactMemoryActive = SystemConfigurator.Instance.GetParameterValue<bool>(Places.Place1, ParameterName.BathLevelDetectionContactMemoryActive);

                        // The old configuration and communication settings must be read before
                        // CacheAll. The comparisons below rely on the configurator returning the
                        // previous set's values before that call and the new set's values after
                        // it.
                        oldConfig = SystemConfigurator.Instance.GetCurrentPlaceChannelConfig();
                        oldCommunicationList = SystemConfigurator.Instance.CurrentCommunicationSettings;
                        var oldSetup = SystemConfigurator.Instance.BasicInstrumentSetup;

                        // CacheAll reloads the configurator, so later reads of
                        // GetCurrentPlaceChannelConfig and CurrentCommunicationSettings return the
                        // newly activated set.
                        SystemConfigurator.Instance.CacheAll();

                        newConfig = SystemConfigurator.Instance.GetCurrentPlaceChannelConfig();
                        newCommunicationList = SystemConfigurator.Instance.CurrentCommunicationSettings;
                        var newSetup = SystemConfigurator.Instance.BasicInstrumentSetup;
                    }
                    catch (Exception e)
                    {
                        MlgLogger.Instance.WriteLogEntryAssync(e, "failure caching settings",
                            System.Diagnostics.TraceEventType.Error, PriorityFilter.SetupUpdateDAQ);
                        // A failure while reading or reloading configuration is reported as
                        // Unrecoverable.
                        throw new FaultException<ServiceFault>(new ServiceFault(e.Message, ServiceFaultType.Unrecoverable));
                    }

                    //Check if the number or type of data sources has changed
                    //in the new configuration
                    try
                    {
                        // A different number of data sources alone makes the configurations
                        // unequal, which forces DAQ reinitialization.
                        configAreEqual = oldConfig.Count == newConfig.Count;

                        // Even when the counts match, a DAQ that the factory reports as failed is
                        // treated as a change, so acquisition gets reinitialized.
                        if (configAreEqual)
                        {
                            //if a connection fails the w7 driver still returns OK for enumerating the cards so they are there but not working
                            //therefore we check the link status to check if the connection was not established
                            configAreEqual = !(Instrument.Instrument.Instance.Factory != null && Instrument.Instrument.Instance.Factory.DaqFailed);
                        }

                        if (configAreEqual)
                        {
                            // Compares the lists position by position; the counts are known to be
                            // equal here, so newConfig[counter] is in range. Once one pair differs
                            // the flag stays false and later pairs are skipped. For example, with
                            // three sources where the second differs, the third is never compared.
                            int counter = 0;
                            oldConfig.ForEach(c =>
                            {
                                if (configAreEqual)
                                {
                                    configAreEqual = c.CustomEquals(newConfig[counter]);
                                }

                                counter++;
                            });
                        }
                    }
                    catch (Exception e)
                    {
                        // Any exception from CustomEquals or the count check ends the activation
                        // with an Unrecoverable fault.
                        MlgLogger.Instance.WriteLogEntryAssync(e, "failure checking for DAQ changes",
                            System.Diagnostics.TraceEventType.Error, PriorityFilter.SetupUpdateDAQ);
                        throw new FaultException<ServiceFault>(new ServiceFault(e.Message, ServiceFaultType.Unrecoverable));
                    }

                    //Check if the profibus has changed
                    try
                    {
                        // Uses the first Profibus1 entry in each list. A station-id change is
                        // flagged only when both old and new entries exist, so adding or removing
                        // the link does not set this flag.
                        Communication oldProfibus = oldCommunicationList.FindAll(c => c.CommunicationType == CommunicationType.Profibus1).FirstOrDefault();
                        Communication newProfibus = newCommunicationList.FindAll(c => c.CommunicationType == CommunicationType.Profibus1).FirstOrDefault();

                        if (oldProfibus != null && newProfibus != null &&
                            oldProfibus.GetDetails<ProfibusSetting>().StationId != newProfibus.GetDetails<ProfibusSetting>().StationId)
                        {
                            stationIdChanged = true;
                        }

                        // Same comparison for the Profibus2 link, kept in a separate flag so each
                        // station id is rewritten only when needed.
                        Communication oldProfibus2 = oldCommunicationList.FindAll(c => c.CommunicationType == CommunicationType.Profibus2).FirstOrDefault();
                        Communication newProfibus2 = newCommunicationList.FindAll(c => c.CommunicationType == CommunicationType.Profibus2).FirstOrDefault();
                        if (oldProfibus2 != null && newProfibus2 != null &&
                            oldProfibus2.GetDetails<ProfibusSetting>().StationId != newProfibus2.GetDetails<ProfibusSetting>().StationId)
                        {
                            stationIdChanged2 = true;
                        }

                        // For EtherNet/IP only the IsActive state is compared. If either list
                        // lacks an entry, both ethernetIpChanged and ethernetIpActive stay false.
                        var oldPlace1EthernetIp = oldCommunicationList.Where(c => c.CommunicationType == CommunicationType.EthernetIp).FirstOrDefault();
                        var newPlace1EthernetIp = newCommunicationList.Where(c => c.CommunicationType == CommunicationType.EthernetIp).FirstOrDefault();

                        if (oldPlace1EthernetIp != null && newPlace1EthernetIp != null)
                        {
                            ethernetIpChanged = oldPlace1EthernetIp.IsActive != newPlace1EthernetIp.IsActive;
                            ethernetIpActive = newPlace1EthernetIp.IsActive;
                        }

                        // Same active-state comparison for Modbus TCP, with the same default of
                        // false when an entry is missing.
                        var oldPlace2ModbusTcp = oldCommunicationList.Where(c => c.CommunicationType == CommunicationType.ModbusTcp).FirstOrDefault();
                        var newPlace2ModbusTcp = newCommunicationList.Where(c => c.CommunicationType == CommunicationType.ModbusTcp).FirstOrDefault();

                        if (oldPlace2ModbusTcp != null && newPlace2ModbusTcp != null)
                        {
                            modbusTcpChanged = oldPlace2ModbusTcp.IsActive != newPlace2ModbusTcp.IsActive;
                            modbusTcpActive = newPlace2ModbusTcp.IsActive;
                        }
                    }
                    catch (Exception e)
                    {
                        MlgLogger.Instance.WriteLogEntryAssync(e, "failure checking for Profibus station id changes",
                            System.Diagnostics.TraceEventType.Error, PriorityFilter.SetupUpdateDAQ);
                        // A failure while comparing communication entries is reported as
                        // BeckhoffError.
                        throw new FaultException<ServiceFault>(new ServiceFault(e.Message, ServiceFaultType.BeckhoffError));
                    }

                    // The DAQ is reinitialized when the data sources differ, the DAQ had failed,
                    // any link setting changed, or a restart was forced. Otherwise only the ADCs
                    // are reconfigured.
                    if (!configAreEqual || stationIdChanged || stationIdChanged2 || ethernetIpChanged || modbusTcpChanged || forceBeckhofReInit)
                    {
                        //Config is not equal --> reinitialize DAQ
                        try
                        {
                            // A link change or a forced restart needs the full Beckhoff restart. A
                            // change confined to the data sources uses the lighter ResetDaq in the
                            // else branch.
                            if ((stationIdChanged || stationIdChanged2 || ethernetIpChanged || modbusTcpChanged || forceBeckhofReInit))
                            {
                                //The profibus station id has changed we have to restart the beckhoff process
                                //Make sure the heartbeat is stopped confer PPCA-293 (2)
                                Instrument.Instrument.Instance.TwincatChecker.StopTwincatHeartBeatChecker();
                                // The heartbeat checker is stopped before the DAQ, and the DAQ is
                                // stopped before level-two links, lance events and ADS
                                // communication are torn down. This lets the new station ids and
                                // protocol settings apply to a stopped process.
                                Instrument.Instrument.Instance.StopDAQ();
                                daqRunning = false;

                                //Stop all level two communications first
                                LevelTwoManager.StopAll();

                                //Clean up twincat events of the lance manager
                                LanceInputManager.CleanUpAllTwincatEvents();

                                // All ADS communication is closed before station ids and protocol
                                // switches are written.
                                AdsManager.CloseAllBeckhoffCommunication();

                                // A forced restart rewrites the Profibus1 station id from the new
                                // settings even when it is unchanged.
                                if (stationIdChanged || forceBeckhofReInit)
                                {
                                    MlgClientProfibus.SetStationID(
                                        newCommunicationList.FindAll(
                                            c =>
                                                c.CommunicationType ==
                                                CommunicationType.Profibus1).FirstOrDefault()
                                            .GetDetails<ProfibusSetting>()
                                            .
                                            StationId,
                                            CommunicationType.Profibus1);
                                }

                                // Same as above for Profibus2, using its own changed flag.
                                if (stationIdChanged2 || forceBeckhofReInit)
                                {
                                    MlgClientProfibus.SetStationID(
                                        newCommunicationList.FindAll(
                                            c =>
                                                c.CommunicationType ==
                                                CommunicationType.Profibus2).FirstOrDefault()
                                            .GetDetails<ProfibusSetting>()
                                            .
                                            StationId,
                                            CommunicationType.Profibus2);
                                }

                                // ethernetIpActive comes from the new entry. If a forced restart
                                // runs while either list lacks an EtherNet/IP entry, the value
                                // passed is false, which disables the protocol.
                                if (ethernetIpChanged || forceBeckhofReInit)
                                {
                                    MlgClientEthernetIp.EnableOrDisableEthernetIp(ethernetIpActive);
                                }

                                // Same enable-or-disable logic for Modbus TCP, driven by
                                // modbusTcpActive.
                                if (modbusTcpChanged || forceBeckhofReInit)
                                {
                                    MlgClientModbusTcp.EnableOrDisableModbusTcp(modbusTcpActive);
                                }

                                //Reset the DAQ
                                Instrument.Instrument.Instance.StartDAQ(
                                    new System.Collections.ObjectModel.Collection<DataSourceConfiguration>(
                                        SystemConfigurator.Instance.GetCurrentPlaceChannelConfig()));
                                // Setting this back to true after StartDAQ means the
                                // ActivateProbeDetector calls at the end are skipped on this path.
                                daqRunning = true;

                                //notify descendents that we have restarted the beckhoff process
                                MlgClientManager.Instance.Execute(
                                    new MlgOperationArgumentTwincatRestarted()
                                    {
                                        RestartTimestamp = DateTime.Now
                                    });

                                //sets for level two have to be distributed again!
                                //we have to do it before the heartbeat, because the heartbeat is checking if the EtherNet/IP client really has the consumer... :(
                                LevelTwoManager.DispatchSettings();

                                //Hook up twincat events of the lance manager
                                LanceInputManager.HookUpAllTwincatEvents();

                                //create a new heartbeat check insatance
                                Instrument.Instrument.Instance.TwincatChecker = new TwincatHeartbeatChecker();
                                // A new checker is always created, but it is started only when
                                // CheckTwincatHeartbeat is true in the configuration file; the
                                // default is false.
                                if (ConfigurationFile.readBool("CheckTwincatHeartbeat", false))
                                {
                                    Instrument.Instrument.Instance.TwincatChecker.StartTwincatHeartBeatChecker();
                                }
                            }
                            else
                            {
                                // Reinitializes acquisition with the new channel configuration
                                // while the Beckhoff process keeps running.
                                Instrument.Instrument.Instance.ResetDaq(
                                    new System.Collections.ObjectModel.Collection<DataSourceConfiguration>(
                                        SystemConfigurator.Instance.GetCurrentPlaceChannelConfig()));
                            }
                        }

                        catch (Exception e)
                        {
                            // The log message includes only the Profibus1 flag; the other change
                            // flags are not recorded here.
                            MlgLogger.Instance.WriteLogEntryAssync(e, "failure resetting DAQ: stationIdChanged=" + stationIdChanged,
                                System.Diagnostics.TraceEventType.Error, PriorityFilter.SetupUpdateDAQ);
                            throw new FaultException<ServiceFault>(new ServiceFault(e.Message, ServiceFaultType.BeckhoffError));
                        }
                    }
                    else
                    {
                        try
                        {
                            //configure softtemp cjc pr1000
                            ConfigureADC(Places.Place1);
                            // With an unchanged DAQ configuration, only the per-place ADC channel
                            // settings are pushed through ConfigureADC.
                            ConfigureADC(Places.Place2);
                        }
                        catch (Exception e)
                        {
                            MlgLogger.Instance.WriteLogEntryAssync(e, "failure configuring ADC",
                                System.Diagnostics.TraceEventType.Error, PriorityFilter.SetupUpdateDAQ);
                            throw new FaultException<ServiceFault>(new ServiceFault(e.Message, ServiceFaultType.Unrecoverable));
                        }
                    }

                    try
                    {
                        //reinitialize applications if parameters have changed
                        var placeConfigChanged = new MlgOperationArgumentPlaceConfigChanged();
                        // Place information is sent to clients on every path, whichever DAQ branch
                        // was taken.
                        placeConfigChanged.Place1 = SystemConfigurator.Instance.GetCurrentPlaceInformation(Places.Place1);
                        placeConfigChanged.Place2 = SystemConfigurator.Instance.GetCurrentPlaceInformation(Places.Place2);

                        MlgClientManager.Instance.Execute(placeConfigChanged);

                        // Level-two managers restart when the communication lists differ by
                        // AreEqual or the contact-memory flag changed. After a full Beckhoff
                        // restart they have already been dispatched once, so this can stop and
                        // dispatch them again.
                        if (
                           !LevelTwoManager.AreEqual(oldCommunicationList, newCommunicationList) ||
                           contactMemoryActive !=
                           SystemConfigurator.Instance.GetParameterValue<bool>(Places.Place1,
                               ParameterName.BathLevelDetectionContactMemoryActive))
                        {
                            //Restart level two managers since parameters have changed
                            LevelTwoManager.StopAll();
                            LevelTwoManager.DispatchSettings();
                        }
                    }
                    catch (Exception e)
                    {
                        MlgLogger.Instance.WriteLogEntryAssync(e, "failure dispatching place configuration changed",
                            System.Diagnostics.TraceEventType.Error, PriorityFilter.SetupUpdateDAQ);
                        // A failure while dispatching place configuration or restarting level-two
                        // managers is reported as Unrecoverable.
                        throw new FaultException<ServiceFault>(new ServiceFault(e.Message, ServiceFaultType.Unrecoverable));
                    }

                    try
                    {
                        //Always configure all channels to follow the global settings, 
                        //individual application clients may configure their dedicated channels further afterwards

                        //Set bath level parameters
                        if (ConfigurationFile.readBool("ConnectDAQ"))
                        {
                            // These steps run only when ConnectDAQ is true in the configuration
                            // file. Factory is dereferenced here without the null check used
                            // earlier.
                            Instrument.Instrument.Instance.Factory.SetComponentParams(Places.Place1);
                            Instrument.Instrument.Instance.Factory.SetComponentParams(Places.Place2);
                            // The bath-level and EMF bath-level parameters are applied after the
                            // component parameters of both places.
                            BathLevelConfigurator.SetBathLevelParameters();
                            BathLevelEmfConfigurator.SetBathLevelParameters();
                            // Wireless power-management settings are applied per place, and then
                            // the lance inputs are configured.
                            Instrument.Instrument.Instance.Factory.SetWirelessPowerMngtSettings(Places.Place1);
                            Instrument.Instrument.Instance.Factory.SetWirelessPowerMngtSettings(Places.Place2);
                            LanceInputManager.Configure();
                        }
                    }
                    catch (Exception e)
                    {
                        MlgLogger.Instance.WriteLogEntryAssync(e, "failure configuring bath level",
                            System.Diagnostics.TraceEventType.Error, PriorityFilter.SetupUpdateDAQ);
                        throw new FaultException<ServiceFault>(new ServiceFault(e.Message, ServiceFaultType.Unrecoverable));
                    }

                    try
                    {
                        //Notify the applications of changed display settings
                        MlgOperationArgumentDisplaySetting displaySetting = new MlgOperationArgumentDisplaySetting();
                        // The display settings are read from the configurator after CacheAll, so
                        // clients get the new set's values.
                        displaySetting.DisplaySetting = SystemConfigurator.Instance.GetCurrentDisplaySettings();
                        MlgClientManager.Instance.Execute(displaySetting);
                    }
                    catch (Exception e)
                    {
                        MlgLogger.Instance.WriteLogEntryAssync(e, "failure dispatching display settings",
                            System.Diagnostics.TraceEventType.Error, PriorityFilter.SetupUpdateDAQ);
                        // A failure while sending display settings is reported as Recoverable,
                        // unlike the configuration stages before it.
                        throw new FaultException<ServiceFault>(new ServiceFault(e.Message, ServiceFaultType.Recoverable));
                    }

                    //Always start up the DAQ again after changes took place
                    if (!daqRunning)
                    {
                        // Probe detection is turned back on only when it was switched off earlier
                        // and no full restart set daqRunning back to true.
                        Instrument.Instrument.Instance.Factory.ActivateProbeDetector(Places.Place1);
                        Instrument.Instrument.Instance.Factory.ActivateProbeDetector(Places.Place2);
                    }
                }

                // First throws if the new configuration has no place 1 entry. That exception is
                // outside the per-stage handlers, so it reaches the caller unwrapped and the
                // QuikTap heartbeat stays stopped.
                if (SystemConfigurator.Instance.GetCurrentPlaceChannelConfig().First(c => c.PlaceConfiguration.PlaceEnumValue == Places.Place1).PlaceConfiguration.IsQuikTapMode == true)
                {
                    Instrument.Instrument.Instance.QuikTapHeartBeat.Start();
                }
            }
            finally
            {
                try
                {
                    // Runs on every exit from the try, including faults, so the instrument never
                    // stays in ManualControl after an activation that passed the guard.
                    InstrumentStateManager.Instance.InstrumentStateChange(InstrumentState.Normal, "");
                }
                finally
                {
                    // The nested finally clears the guard even if the state change throws, so a
                    // later activation is not refused with Occupied.
                    _activationInProgress = false;
                }
            }
        }

        /// <summary>
        /// Configures the ADC inputs
        /// </summary>
        /// <param name="place">Place information</param>
        internal static void ConfigureADC(Places place)
        {
            // The bath-level setting switches between two exclusive modes: when bath level is
            // enabled, the suppression filter is off.
            bool bath = SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.BathLevelEnabled);

            // Builds one message holding two channel configurations for the place. They differ
            // only in ChannelId and both use a type K thermocouple on the ITS-90 scale.
            MlgOperationArgumentConfigADC data = new MlgOperationArgumentConfigADC()
            {
                Configurations =
                    new List<MlgOperationArgumentConfigADC.AdcConfiguration>()
                {
                    new MlgOperationArgumentConfigADC.AdcConfiguration()
                    {
                        // Burnout and temperature mode are stored as integers and cast to their
                        // enums. Burnout, temperature mode and cold-junction compensation are read
                        // again for each channel.
                        ChannelId = 0,
                            tcType = General.Enums.ThermoCoupleType.K,
                            scale = General.Enums.TemperatureScale.GS_ITS_90,
                            ChannelBurnout =
                            (General.Enums.Burnout)SystemConfigurator.Instance.GetParameterValue<int>(place,
                                ParameterName.Burnout),
                            adcType = General.Enums.AdcType.ADC_TYPE_Thermocouple_K,
                            TempMode = (General.Enums.TemperatureModeEnum)SystemConfigurator.Instance.GetCurrentTemperatureMode().TemperatureModeId,
                            CJCEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.ColdjunctionCompensationEnabled)
                        },
                        new MlgOperationArgumentConfigADC.AdcConfiguration()
                        {
                            ChannelId = 1,
                            tcType = General.Enums.ThermoCoupleType.K,
                            scale = General.Enums.TemperatureScale.GS_ITS_90,
                            ChannelBurnout =
                            (General.Enums.Burnout)SystemConfigurator.Instance.GetParameterValue<int>(place,
                                ParameterName.Burnout),
                            adcType = General.Enums.AdcType.ADC_TYPE_Thermocouple_K,
                            TempMode = (General.Enums.TemperatureModeEnum)SystemConfigurator.Instance.GetCurrentTemperatureMode().TemperatureModeId,
                            CJCEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.ColdjunctionCompensationEnabled)
                        }
                },
                Place = place,
                EnableSuppressionFilter = !bath,
                EnableBathLevel = bath
            };

            // Sends the ADC configuration to clients through the client manager, once per call, so
            // Activate sends one message per place.
            MlgClientManager.Instance.Execute(data);
        }
    }
}
