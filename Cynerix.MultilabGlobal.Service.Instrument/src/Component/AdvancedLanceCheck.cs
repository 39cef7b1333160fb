/*
 * Runs lance resistance checks on measurement places, either wireless through a single client
 * operation or wired by stepping through relay switch positions and reading ADC samples pushed by
 * a PLC initiator. The list overload switches the instrument to manual control once, then picks
 * the wireless or wired overload per place and restores the normal state at the end. The wired
 * path needs a fixed order for each check: it reconfigures ADC burnout, sets the relay, polls the
 * buffered sample until readings are stable, computes the resistance, then resets the relay and
 * the ADC. The latest sample is shared between the event handler and the polling loop through a
 * locked field.
 */
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Instrument;
using Cynerix.MultilabGlobal.Service.General.Instrument.State;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.Instrument.PlaceInitiator;
using Cynerix.iM2.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using MlgInstrument = Cynerix.MultilabGlobal.Service.Instrument.Instrument.Instrument;

namespace Cynerix.MultilabGlobal.Service.Instrument.Component
{
    /// <summary>
    /// Class defining the functionality for advanced lance checks
    /// </summary>
    public class AdvancedLanceCheck
    {
        #region public methods
        /// <summary>
        /// Performing advanced lance check for all stirrer places
        /// </summary>
        /// <remarks>setting relais selectors, getting new sample, calculation, setting relais back</remarks>
        public List<LanceCheck> PerformLanceCheck(List<Places> places)
        {
            try
            {
                InstrumentStateManager.Instance.InstrumentStateChange(InstrumentState.ManualControl, "ActionLanceCheck");
                List<LanceCheck> result = new List<LanceCheck>();
                foreach (Places place in places)
                {
                    // A new instance per place gives each place its own sample buffer, which
                    // starts null, and its own handler subscription.
                    AdvancedLanceCheck check = new AdvancedLanceCheck();
                    List<LanceCheck> checks = LanceCheck.GetByPlace(place);
                    // A single entry whose Switches is Int32.MinValue selects the wireless path.
                    // Any other list goes through the wired path with the place's PLC initiator.
                    // Both are called with requiresLock false because this method already holds
                    // manual control.
                    if (checks.Count() == 1 && checks[0].Switches == Int32.MinValue)
                    {
                        result.AddRange(check.PerformLanceCheck(place, checks, MlgInstrument.Instance.Factory.GetDetector(place), false));
                    }
                    else
                    {
                        result.AddRange(check.PerformLanceCheck(place, checks, MlgInstrument.Instance.Factory.GetDetector(place), MlgInstrument.Instance.Factory.GetPlcPlaceInitiator(place), false));
                    }
                }
                return result;
            }
            finally
            {
                // Runs even when a place throws, so the instrument leaves manual control after the
                // InvalidHardwareState that the overloads rethrow.
                InstrumentStateManager.Instance.InstrumentStateChange(InstrumentState.Normal);
            }
        }

        /// <summary>
        /// for lance check on steel places
        /// </summary>
        public List<LanceCheck> PerformLanceCheck(Places place, List<LanceCheck> checks, ProbeDetector detector, bool requiresLock = true)
        {
            try
            {
                MlgLogger.Instance.WriteLogEntryAssync(String.Format("Start advanced lance check for place {0}", place.ToString()), CategorySource.Operation, TraceEventType.Information, PriorityFilter.General_2);

                // With no detector, an empty result is returned before any hardware call is made.
                if (detector == null)
                {
                    return new List<LanceCheck>();
                }

                if (requiresLock)
                {
                    InstrumentStateManager.Instance.InstrumentStateChange(InstrumentState.ManualControl, "ActionLanceCheck");
                }

                // This is checked after the state change, so with requiresLock the finally block
                // still restores the normal state.
                if (checks == null || checks.Count == 0)
                {
                   return  new List<LanceCheck>();
                }
                // The probe detector is turned off while the wireless measurement runs. The inner
                // finally turns it back on even if Execute throws.
                detector.SetProbeDetectorDeActive();
                MlgOperationArgumentWirelessLanceCheck arg = new MlgOperationArgumentWirelessLanceCheck { Place = place, PrimaryChannelNumber = 0};
                try
                {
                    MlgClientManager.Instance.Execute(arg);
                }
                finally
                {
                    detector.SetProbeDetectorActive(false);
                }
                // The unsupported-module flag is only known after Execute returns. It is turned
                // into InvalidHardwareState, which the first catch logs and rethrows.
                if (arg.UnsuportedModule)
                {
                    throw new InvalidHardwareState("UnsuportedModule");
                }
                // Only the first check receives the result, scaled by 1000; for example, a Result
                // of 2.5 gives 2500. Any other entries are returned unchanged.
                checks[0].CalculatedResistance = arg.Result * 1000;
                return checks;
            }
            catch (InvalidHardwareState ihfe)
            {
                MlgLogger.Instance.WriteLogEntryAssync(ihfe, "Advanced lance check", TraceEventType.Error, PriorityFilter.Trace_311);
                throw ihfe;
            }
            catch (Exception e)
            {
                MlgLogger.Instance.WriteLogEntryAssync(e, "Advanced lance check", TraceEventType.Error, PriorityFilter.Trace_311);
                return new List<LanceCheck>();
            }
            finally
            {
                if (requiresLock)
                {
                    InstrumentStateManager.Instance.InstrumentStateChange(InstrumentState.Normal);
                }
            }
        }

        /// <summary>
        /// for lance check on wired places
        /// </summary>
        public List<LanceCheck> PerformLanceCheck(Places place, List<LanceCheck> checks, ProbeDetector detector, PlcPlaceInitiator initiator, bool requiresLock = true)
        {
            try
            {
                MlgLogger.Instance.WriteLogEntryAssync(String.Format("Start advanced lance check for place {0}", place.ToString()), CategorySource.Operation, TraceEventType.Information, PriorityFilter.General_2);

                if (detector == null)
                {
                    return new List<LanceCheck>();
                }

                if (initiator == null)
                {
                    return new List<LanceCheck>();
                }

                if (requiresLock)
                {
                    InstrumentStateManager.Instance.InstrumentStateChange(InstrumentState.ManualControl, "ActionLanceCheck");
                }

                if (checks == null || checks.Count == 0)
                {
                    return new List<LanceCheck>();
                }

                // Channel -1 entries (no channel) are excluded from the minimum and are not
                // checked; if every check is -1, Min on an empty sequence throws and the general
                // catch returns an empty list.
                List<LanceCheck> measuredChecks = checks.FindAll(c => c.FromChannelNumber != -1);
                int MinChannelNumber = measuredChecks.Min(c => c.FromChannelNumber);

                // The detector is turned off before the handler is attached. This order mirrors
                // the cleanup in the finally block below.
                detector.SetProbeDetectorDeActive();
                // Samples from the initiator are buffered for GetSample while the checks run. The
                // handler is detached and the detector re-enabled even on an exception.
                initiator.TransmitSample += initiator_TransmitSample;
                try
                {

                measuredChecks.ForEach(c =>
                    {
                        // The partner channel is the other member of the even/odd pair: 2 pairs
                        // with 3, and 5 pairs with 4. The checked channel gets positive burnout
                        // and its partner has burnout disabled.
                        SetMaxBurnout(place, c.FromChannelNumber, (c.FromChannelNumber % 2 == 0 ? c.FromChannelNumber + 1 : c.FromChannelNumber - 1));
                        try
                        {
                            // MinChannelNumber lets the inner method turn the channel number into
                            // an index into the sample values.
                            PerformLanceCheck(place, ref c, MinChannelNumber);
                        }
                        finally
                        {
                            // The ADC is restored after every check, even a failed one, so the
                            // next check starts from the configured burnout.
                            ResetADCSettings(place);
                        }
                    });

                // Place is set on every entry, including the channel -1 ones that were never
                // measured.
                checks.ForEach(c => c.Place = place);
                }
                finally
                {
                initiator.TransmitSample -= initiator_TransmitSample;
                detector.SetProbeDetectorActive(false);
                }
                return checks;
            }
            catch (InvalidHardwareState ihfe)
            {
                MlgLogger.Instance.WriteLogEntryAssync(ihfe, "Advanced lance check", TraceEventType.Error, PriorityFilter.Trace_311);
                throw ihfe;
            }
            catch (Exception e)
            {
                MlgLogger.Instance.WriteLogEntryAssync(e, "Advanced lance check", TraceEventType.Error, PriorityFilter.Trace_311);
                return new List<LanceCheck>();
            }
            finally
            {
                if (requiresLock)
                {
                    InstrumentStateManager.Instance.InstrumentStateChange(InstrumentState.Normal);
                }
            }
        }

        /// <summary>
        /// Keeps only the newest sample. Older ones are overwritten, and the polling loop reads
        /// whatever is current when it wakes.
        /// </summary>
        private void initiator_TransmitSample(InstrumentSample sample)
        {
            lock (_myLock)
            {
                _sample = sample;
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Measures one channel pair. The relay is driven to the check's switch position, and in
        /// the finally block it is set back to switch 0, whether the measurement succeeds or fails.
        /// </summary>
        private void PerformLanceCheck(Places place, ref LanceCheck check, int minChannelNumber)
        {
            MlgLogger.Instance.WriteLogEntryAssync(String.Format("Perform advanced lance check on place {0} for channels {1} and {2}", place.ToString(), check.FromLabel, check.ToLabel), CategorySource.Operation, TraceEventType.Information, PriorityFilter.General_2);
            // Values are indexed relative to the lowest measured channel; for example,
            // FromChannelNumber 4 with a minimum of 2 reads Values[2].
            int index = check.FromChannelNumber - minChannelNumber;
            MlgClientManager.Instance.Execute(new MlgOperationArgumentSetRelayOutput
            {
                Place = place,
                Switch = check.Switches
            });
            try
            {

            InstrumentSample sample = GetSample(); //=> first sample after selector change is the old one
            int validCounter = 0;
            // Waits for ten consecutive valid readings about 100 ms apart; any invalid one
            // restarts the count. After 30 s without them (the wireless lance check's limit) the
            // check ends with a NaN resistance. A null sample before the first transmit throws.
            Stopwatch watch = Stopwatch.StartNew();
            while (!(validCounter >= 10) && watch.Elapsed < TimeSpan.FromSeconds(30))
            {
                sample = GetSample();
                if (!sample.Values[index].IsValid)
                {
                    validCounter = 0;
                }
                else
                {
                    validCounter++;
                }
                Thread.Sleep(100);
            }
            // The voltage comes from the last sample polled, even when the loop timed out. The
            // stored resistance is then NaN.
            check.ReceivedVoltage = sample.Values[index].Voltage;
            check.ExpectedVoltage = 1.597;
            try
            {
                // Worked example: a voltage of 0.5 gives -0.5 * 374000 / (0.5 - 1.597) = -187000 /
                // -1.097 ≈ 170465. The result is positive for voltages between 0 and 1.597. A
                // voltage equal to 1.597 divides by zero in double arithmetic, which yields
                // infinity instead of throwing.
                check.CalculatedResistance = validCounter >= 10 ? (-sample.Values[index].Voltage * 374000d) / (sample.Values[index].Voltage - 1.597) : Double.NaN;
            }
            catch
            {
                check.CalculatedResistance = Double.NaN;
            }

            }
            finally
            {
            // Switch 0 releases the relay selection after the check.
            MlgClientManager.Instance.Execute(new MlgOperationArgumentSetRelayOutput
            {
                Place = place,
                Switch = 0
            });
            }
        }

        /// <summary>
        /// Returns null until the initiator has transmitted at least once. If no new transmit
        /// arrives between calls, the same sample comes back again.
        /// </summary>
        private InstrumentSample GetSample()
        {
            InstrumentSample result = null;
            lock (_myLock)
            {
                result = _sample;
            }
            return result;
        }

        /// <summary>
        /// Channel numbers above 1 are reduced by 2 once; for example, the pair 2 and 3 becomes ADC
        /// channels 0 and 1. Channel 0 and channel 1 are left as they are.
        /// </summary>
        private void SetMaxBurnout(Places place, int maxBoChannelNr, int disabledBoChannelNr)
        {
            if (maxBoChannelNr > 1)
            {
                maxBoChannelNr -= 2;
            }
            if (disabledBoChannelNr > 1)
            {
                disabledBoChannelNr -= 2;
            }


                MlgLogger.Instance.WriteLogEntryAssync(String.Format("Set max burnout for advanced lance check on place {0}", place.ToString()), CategorySource.Operation, TraceEventType.Information, PriorityFilter.General_2);
                // The first configuration gives the measured channel positive burnout. The second
                // disables burnout on the partner. If the partner is -1, the second configuration
                // instead gives positive burnout to the other of channels 0 and 1. Temperature
                // mode and cold-junction compensation are read from the current configuration, so
                // only the burnout differs from normal operation.
                MlgOperationArgumentConfigADC mlgOperationArgumentConfigADC = new MlgOperationArgumentConfigADC()
                {
                    Configurations =  new List<MlgOperationArgumentConfigADC.AdcConfiguration>() 
                        {
                              new MlgOperationArgumentConfigADC.AdcConfiguration()
                              {
                                  ChannelId = maxBoChannelNr,
                                  tcType = Service.General.Enums.ThermoCoupleType.K,
                                  scale = Service.General.Enums.TemperatureScale.GS_ITS_90,
                                  ChannelBurnout = Service.General.Enums.Burnout.BO_Enabled_Positive,
                                  adcType = Service.General.Enums.AdcType.ADC_TYPE_Thermocouple_K,
                                  TempMode = (Service.General.Enums.TemperatureModeEnum)SystemConfigurator.Instance.GetCurrentTemperatureMode().TemperatureModeId,
                                  CJCEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.ColdjunctionCompensationEnabled)

                              },
                              new MlgOperationArgumentConfigADC.AdcConfiguration()
                              {
                                  ChannelId = (disabledBoChannelNr != -1 ? disabledBoChannelNr : maxBoChannelNr != 0 ? 0 : 1),
                                  tcType = Service.General.Enums.ThermoCoupleType.K,
                                  scale = Service.General.Enums.TemperatureScale.GS_ITS_90,
                                  ChannelBurnout = (disabledBoChannelNr != -1 ? Service.General.Enums.Burnout.BO_Disabled : Service.General.Enums.Burnout.BO_Enabled_Positive),
                                  adcType = Service.General.Enums.AdcType.ADC_TYPE_Thermocouple_K,
                                  TempMode = (Service.General.Enums.TemperatureModeEnum)SystemConfigurator.Instance.GetCurrentTemperatureMode().TemperatureModeId,
                                  CJCEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.ColdjunctionCompensationEnabled)
                              }
                        },
                    Place = place,
                    EnableSuppressionFilter = true
                };
                MlgClientManager.Instance.Execute(mlgOperationArgumentConfigADC);
         }

        private void ResetADCSettings(Places place)
        {
                // Restores ADC channels 0 and 1 to the burnout stored in the place's Burnout
                // parameter. It undoes SetMaxBurnout for these two channels only.
                MlgLogger.Instance.WriteLogEntryAssync(String.Format("Reset ADC for advanced lance check on place {0}", place.ToString()), CategorySource.Operation, TraceEventType.Information, PriorityFilter.General_2);
                MlgOperationArgumentConfigADC mlgOperationArgumentConfigADC = new MlgOperationArgumentConfigADC()
                {
                    Configurations = new List<MlgOperationArgumentConfigADC.AdcConfiguration>() 
                        {
                              new MlgOperationArgumentConfigADC.AdcConfiguration()
                              {
                                  ChannelId = 0,
                                  tcType =  Service.General.Enums.ThermoCoupleType.K,
                                  scale = Service.General.Enums.TemperatureScale.GS_ITS_90,
                                  ChannelBurnout = (Service.General.Enums.Burnout)SystemConfigurator.Instance.GetParameterValue<int>(place, ParameterName.Burnout),
                                  adcType = Service.General.Enums.AdcType.ADC_TYPE_Thermocouple_K,
                                  TempMode = (Service.General.Enums.TemperatureModeEnum)SystemConfigurator.Instance.GetCurrentTemperatureMode().TemperatureModeId,
                                  CJCEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.ColdjunctionCompensationEnabled)
                              },
                              new MlgOperationArgumentConfigADC.AdcConfiguration()
                              {
                                  ChannelId = 1,
                                  tcType = Service.General.Enums.ThermoCoupleType.K,
                                  scale = Service.General.Enums.TemperatureScale.GS_ITS_90,
                                  ChannelBurnout = (Service.General.Enums.Burnout)SystemConfigurator.Instance.GetParameterValue<int>(place, ParameterName.Burnout),
                                  adcType = Service.General.Enums.AdcType.ADC_TYPE_Thermocouple_K,
                                TempMode = (Service.General.Enums.TemperatureModeEnum)SystemConfigurator.Instance.GetCurrentTemperatureMode().TemperatureModeId,
                                CJCEnabled = SystemConfigurator.Instance.GetParameterValue<bool>(place, ParameterName.ColdjunctionCompensationEnabled)
                              }
                        },
                    Place = place,
                    EnableSuppressionFilter = true
                };
                MlgClientManager.Instance.Execute(mlgOperationArgumentConfigADC);
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Guards _sample, which the initiator's event writes and the polling loop reads on
        /// different threads.
        /// </summary>
        private object _myLock = new object();

        private InstrumentSample _sample;
        #endregion
    }
}
