/*
 * Turns the operation arguments the MLG service delivers into instrument events such as
 * PropertyChanged, NewResult, NewSample and the measurement start and stop events. The internal
 * Consume entry point sends each argument to the typed overloads that match it. Those overloads
 * share state across a configuration cycle. A configuring argument rebuilds the Level2Manager and
 * empties the output buffer. Output-settings arguments then fill that buffer, and a configured
 * argument passes the buffer to the Level2 configurator. Place arguments for Place1 or Place2 are
 * mapped to place- or channel-indexed events, and the place name is published with each of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cynerix.iM2.Instrument.Common;
using Cynerix.iM2.Level2;
using Cynerix.iM2.Level2.Configuration;
using Cynerix.iM2.Level2.Utils;
using Cynerix.MultilabGlobal.Clients.InternalClients.Framework;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.DigitalInputVariables;
using Cynerix.MultilabGlobal.Service.General.Application;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;


namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
	/// <summary>
	/// Passes itself to Level2Manager as both its callback and its event source, so subscribers to
	/// these events receive everything this class raises.
	/// </summary>
	public class MlgClientRegisters : IInstrumentCallback, IInstrumentEvents
    {
        #region Private Properties

        /// <summary>
        /// Replaced on every configuring argument, and the old instance is disposed first; it is
        /// null until the first configuring argument arrives.
        /// </summary>
        private Level2Manager _level2Manager;
        /// <summary>
        /// Collects the register-type output settings between a configuring argument and the
        /// configured argument that uses them. It is null until the first configuring argument, so
        /// output settings must not arrive before one.
        /// </summary>
        private List<MlgOperationArgumentOutputSettings> _configurationBuffer;
        /// <summary>
        /// Evaluated results whose names are in this list are sent as ten times their value,
        /// truncated to an int, instead of the raw value.
        /// </summary>
        private string[] _evaluationsWithPowerFactor = { "T4", "T8", "T12", "T14", "T15", "S0_Ind", "S1_Ind" };

        #endregion

        #region Constructors

        /// <summary>
        /// Writes a blank line and the current timestamp to the register log before the creation
        /// message, so each instance's entries in that log start a new block.
        /// </summary>
        public MlgClientRegisters()
        {
            RegisterLogger.Log(Environment.NewLine + DateTime.Now.ToString());
            RegisterLogger.Log(GetType().Name + " instance created");
			LogHelper.Log(GetType().Name + " instance created", System.Diagnostics.TraceEventType.Information, PriorityFilter.Threshold5);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Each "as" cast yields null unless the argument is of that type, and each overload
        /// returns at once on null. Only the overloads whose types match the argument's runtime
        /// type do anything, and a null argument is ignored.
        /// </summary>
        internal void Consume(MlgOperationArgumentBase arg)
        {
            Consume(arg as MlgOperationArgumentSettingsConfiguring);
            Consume(arg as MlgOperationArgumentOutputSettings);
            Consume(arg as MlgOperationArgumentSettingsConfigured);
            Consume(arg as MlgOperationArgumentPlaceBase);
        }

        /// <remarks>Not used in MLG context</remarks>
        internal void StopAll()
        {
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Falls back to the enum name if the configurator throws for any reason, so a place name
        /// event is still raised when no place information can be found.
        /// </summary>
        private string GetPlaceName(Places place)
        {
            try
            {
                return SystemConfigurator.Instance.GetCurrentPlaceInformation(place).PlaceName;
            }
            catch
            {
                return place.ToString();
            }
        }

        /// <summary>
        /// Starts a configuration cycle: it resets the manager, the output buffer and the digital
        /// input values before new output settings arrive.
        /// </summary>
        private void Consume(MlgOperationArgumentSettingsConfiguring configuringArg)
        {
            if (configuringArg != null)
            {
                //dispose existing level2Manager
                if (_level2Manager != null)
                {
                    // Disposing before recreating means two managers never exist together for this
                    // instance.
                    _level2Manager.Dispose();
                    _level2Manager = null;
                }

                //recreate level2Manager
                _level2Manager = new Level2Manager(this, this);

                //collection of output settings arguments
                if (_configurationBuffer != null)
                {
                    // The buffer is replaced with a new empty list, so settings from an earlier
                    // configuration never reach the next Configurate call.
                    _configurationBuffer.Clear();
                }
                this._configurationBuffer = new List<MlgOperationArgumentOutputSettings>();

				//clear digital input values
				RegisterInputVariables.Instance.ClearValues();
            }
        }

        /// <summary>
        /// Output settings with any other telegram type are dropped here and never reach the
        /// configurator.
        /// </summary>
        private void Consume(MlgOperationArgumentOutputSettings outputArg)
        {
            if (outputArg != null)
            {
                //output set to "not none" - output settings to be activated
                if (outputArg.OutputTelegramType == TelegramOutputType.Register || outputArg.OutputTelegramType == TelegramOutputType.RegisterQuikTap)
                {
                    //collect output arguments to activate after register configuration
                    this._configurationBuffer.Add(outputArg);
                }
            }
        }

        /// <summary>
        /// Combines the register telegram set current at this moment with the buffered output
        /// settings. The buffer is left as is, so a second configured argument without a new
        /// configuring argument reuses the same settings.
        /// </summary>
        private void Consume(MlgOperationArgumentSettingsConfigured configuredArg)
        {
            if (configuredArg != null)
            {
                var telegrams = Register.GetCurrentSet();

                Level2Configuratator configurator = new Level2Configuratator();
                configurator.Configurate(telegrams, _configurationBuffer, _level2Manager);
            }
        }

        /// <summary>
        /// Arguments for any place other than Place1 or Place2 are ignored entirely, including the
        /// place name event.
        /// </summary>
        private void Consume(MlgOperationArgumentPlaceBase placeArg)
        {
            if (placeArg != null)
            {
                if (placeArg.Place == Places.Place1 || placeArg.Place == Places.Place2)
                {
                    // Measurement arguments are handled before the place name event, so started,
                    // stopped and new-application events reach subscribers ahead of it. Result,
                    // status and sample events come after it.
                    if (placeArg is MlgOperationArgumentMeasurement)
                        Consume(placeArg as MlgOperationArgumentMeasurement);

                    // Raised for every accepted place argument, whatever its kind, so the name is
                    // refreshed with each message.
                    OnPropertyChanged(new InstrumentPropertyEventArgs(KnownProperties.PlaceName.ToString(), GetPlaceName(placeArg.Place), GetPlaceIndex(placeArg.Place)));

                    if (placeArg is MlgOperationArgumentEvaluatedResult)
                        Consume(placeArg as MlgOperationArgumentEvaluatedResult);
                    if (placeArg is MlgOperationArgumentCalculatedResult)
                        Consume(placeArg as MlgOperationArgumentCalculatedResult);
                    if (placeArg is MlgOperationArgumentStatusWordChanged)
                        Consume(placeArg as MlgOperationArgumentStatusWordChanged);
                    if (placeArg is MlgOperationArgumentLanceInsulation)
                        Consume(placeArg as MlgOperationArgumentLanceInsulation);
                    if (placeArg is MlgOperationArgumentCheckmate)
                        Consume(placeArg as MlgOperationArgumentCheckmate);
                    if (placeArg is MlgOperationArgumentApplicationInfo)
                        Consume(placeArg as MlgOperationArgumentApplicationInfo);
                    if (placeArg is MlgOperationArgumentSamples)
                        Consume(placeArg as MlgOperationArgumentSamples);
                    if (placeArg is MlgOperationArgumentQuikTapData)
                        Consume(placeArg as MlgOperationArgumentQuikTapData);
                    if (placeArg is MlgOperationArgumentRSSIReceived)
                        Consume(placeArg as MlgOperationArgumentRSSIReceived);
                    if (placeArg is MlgOperationArgumentBatteryStatus)
                        Consume(placeArg as MlgOperationArgumentBatteryStatus);
                    if (placeArg is MlgOperationArgumentWirelessModuleState)
                        Consume(placeArg as MlgOperationArgumentWirelessModuleState);
                }
            }
        }

        /// <summary>
        /// Maps the measurement state to a lifecycle event. NoMeasurement and unknown states raise
        /// none, but every state still publishes the timestamp below.
        /// </summary>
        private void Consume(MlgOperationArgumentMeasurement measurementArg)
        {
            if (measurementArg != null)
            {

                var placeIndex = GetPlaceIndex(measurementArg.Place);

                switch (measurementArg.State)
                {
                    case MeasurementState.StartMeasuring:
                        OnMeasurementStarted(new InstrumentEventArgs(placeIndex));
                        // A new measurement resets the place error to 0 and the channel info of
                        // channels 0 and 1 to 0, so values from the previous measurement are not
                        // shown.
                        OnPropertyChanged(new InstrumentPropertyEventArgs(KnownProperties.PlaceError.ToString(), 0, placeIndex)); 
                        OnPropertyChanged(new ChannelPropertyEventArgs(KnownProperties.ChannelInfo.ToString(), 0, placeIndex, 0));
                        OnPropertyChanged(new ChannelPropertyEventArgs(KnownProperties.ChannelInfo.ToString(), 0, placeIndex, 1));
                        break;
                    case MeasurementState.ReadyToMeasure:
                        OnNewApplication(new InstrumentEventArgs(placeIndex));
                        break;
                    case MeasurementState.WaitingProbeRemoval:
                        OnMeasurementStopped(new InstrumentEventArgs(placeIndex));
                        break;
                    case MeasurementState.NoMeasurement:
                    default: break;
                }

                OnPropertyChanged(new InstrumentPropertyEventArgs(KnownProperties.PlaceMeasurementTimeStamp.ToString(), measurementArg.Timestamp, placeIndex));
            }
        }

        /// <summary>
        /// Raises a single NewResult. Its value is scaled when the result name is one of the
        /// power-factor evaluations and left unchanged otherwise.
        /// </summary>
        private void Consume(MlgOperationArgumentEvaluatedResult evalArg)
        {
            if (evalArg == null) return;

            Result result;

            if (_evaluationsWithPowerFactor.Contains(evalArg.EvaluatedResult.Name))
            {
                // The cast truncates toward zero. For example, 1.25 becomes 12.5 and is sent as
                // 12, and -0.37 becomes -3.7 and is sent as -3.
                var newValue = (int)(evalArg.EvaluatedResult.Value * 10);
                result = new Result(evalArg.EvaluatedResult.Name, newValue);
            }
            else
            {
                result = new Result(evalArg.EvaluatedResult.Name, evalArg.EvaluatedResult.Value);
            }
            // The service's result state is translated into the instrument's ResultState before
            // the result is raised.
            result.State = GetResultState(evalArg.EvaluatedResult.State);

            OnNewResult(new InstrumentResultEventArgs(result, GetPlaceIndex(evalArg.Place)));
        }

        /// <summary>
        /// Raises one NewResult for each calculated result, in list order. A null list is skipped,
        /// and an empty list raises nothing.
        /// </summary>
        private void Consume(MlgOperationArgumentCalculatedResult calcArg)
        {
            if (calcArg != null && calcArg.CalculatedResultList != null)
            {
                foreach (var calcResult in calcArg.CalculatedResultList)
                {
                    var result = new Result(calcResult.Name, calcResult.Value);
                    result.State = GetResultState(calcResult.State);
                    OnNewResult(new InstrumentResultEventArgs(result, GetPlaceIndex(calcArg.Place)));
                }
            }
        }

        /// <summary>
        /// Splits one status message into eight property events for the place. StatusWord needs at
        /// least four bytes, or BitConverter.ToUInt32 throws.
        /// </summary>
        private void Consume(MlgOperationArgumentStatusWordChanged statusArg)
        {
            if (statusArg != null)
            {
                var placeIndex = GetPlaceIndex(statusArg.Place);

                OnPropertyChanged(new InstrumentPropertyEventArgs(KnownProperties.PlaceError.ToString(), statusArg.ErrorByte, placeIndex));
                // The first four bytes are read in the machine's byte order. The 16-bit block
                // below reuses the first two of them, and StatusByte reuses the third.
                OnPropertyChanged(new InstrumentPropertyEventArgs(KnownProperties.PlaceStatus.ToString(), BitConverter.ToUInt32(statusArg.StatusWord, 0), placeIndex));
                OnPropertyChanged(new InstrumentPropertyEventArgs(KnownProperties.StatusBlockInt16.ToString(), BitConverter.ToUInt16(statusArg.StatusWord, 0), placeIndex));
                OnPropertyChanged(new InstrumentPropertyEventArgs(KnownProperties.QuikTapStatusBlock.ToString(), statusArg.QuikTapStatus, placeIndex));
                OnPropertyChanged(new InstrumentPropertyEventArgs(KnownProperties.StatusByte.ToString(), statusArg.StatusWord[2], placeIndex));
                OnPropertyChanged(new ChannelPropertyEventArgs(KnownProperties.ChannelInfo.ToString(), statusArg.EvaluationByteChannel0, placeIndex, 0));
                OnPropertyChanged(new ChannelPropertyEventArgs(KnownProperties.ChannelInfo.ToString(), statusArg.EvaluationByteChannel1, placeIndex, 1));
                OnPropertyChanged(new InstrumentPropertyEventArgs(KnownProperties.PlaceBathLevelEmfInfo.ToString(), statusArg.BathLevelEmfStatus, placeIndex));
            }
        }

        /// <summary>
        /// Only the first two resistances are published, as channels 0 and 1. Any more are ignored,
        /// and an empty list raises nothing.
        /// </summary>
        private void Consume(MlgOperationArgumentLanceInsulation resistanceArg)
        {
            if (resistanceArg != null && resistanceArg.PlaceChannelResistances != null)
            {
                var placeIndex = GetPlaceIndex(resistanceArg.Place);

                if (resistanceArg.PlaceChannelResistances.Count > 0)
                {
                    // Convert.ToSingle turns the stored value into a float, whatever its numeric
                    // type.
                    OnPropertyChanged(new ChannelPropertyEventArgs(
                                            KnownProperties.ChannelResistance.ToString(),
                                            Convert.ToSingle(resistanceArg.PlaceChannelResistances[0]),
                                            placeIndex,
                                            channelID: 0));
                }

                if (resistanceArg.PlaceChannelResistances.Count > 1)
                {
                    OnPropertyChanged(new ChannelPropertyEventArgs(  KnownProperties.ChannelResistance.ToString(),
                                                                     Convert.ToSingle(resistanceArg.PlaceChannelResistances[1]),
                                                                     placeIndex,
                                                                     channelID: 1));
                }
            }
        }

        /// <summary>
        /// Publishes the heat number under PlaceHeatNumber, the same property that application info
        /// arguments update.
        /// </summary>
        private void Consume(MlgOperationArgumentCheckmate checkmateArg)
        {
            if (checkmateArg != null)
            {
                OnPropertyChanged(new InstrumentPropertyEventArgs(
                                                            KnownProperties.PlaceHeatNumber.ToString(),
                                                            checkmateArg.HeatNumber,
                                                            GetPlaceIndex(checkmateArg.Place)));
            }
        }

        /// <summary>
        /// Reads the heat number from ApplicationInformation and publishes it under the same
        /// property as checkmate arguments, so the later of the two is what subscribers hold.
        /// </summary>
        private void Consume(MlgOperationArgumentApplicationInfo appinfoArg)
        {
            if (appinfoArg != null)
            {
                OnPropertyChanged(new InstrumentPropertyEventArgs(
                                            KnownProperties.PlaceHeatNumber.ToString(),
                                            appinfoArg.ApplicationInformation.HeatNumber,
                                            GetPlaceIndex(appinfoArg.Place)));
            }
        }

        /// <summary>
        /// Wraps each channel sample in a SensorlabSample and raises NewSample for it, in list
        /// order.
        /// </summary>
        private void Consume(MlgOperationArgumentSamples samplesArg)
        {
            if (samplesArg != null && samplesArg.ChannelSamplelist != null)
            {
                samplesArg.ChannelSamplelist.ForEach(c =>
                {
                    // Samples with a negative index are skipped and never raised.
                    if (c.SampleIndex >= 0)
                    {
                        OnNewSample(
                            new InstrumentSampleEventArgs(
                                new SensorlabSample(c),
                                GetPlaceIndex(samplesArg.Place)));
                    }
                });
            }
        }

        /// <summary>
        /// Unlike the place arguments above, the QuikTap, RSSI, battery and wireless-state events
        /// use the numeric value of the Place enum directly as the index, not GetPlaceIndex.
        /// </summary>
        private void Consume(MlgOperationArgumentQuikTapData quikTapArg)
        {
            if (quikTapArg == null) return;
            OnPropertyChanged(new InstrumentPropertyEventArgs(KnownProperties.QuikTapRowNumber.ToString(), quikTapArg.RowNumber, (int)quikTapArg.Place));
            OnPropertyChanged(new InstrumentPropertyEventArgs(KnownProperties.QuikTapRowCounter.ToString(), quikTapArg.RowCounter, (int)quikTapArg.Place));
            OnPropertyChanged(new InstrumentPropertyEventArgs(KnownProperties.QuikTapNrOfDropsPerHeat.ToString(), quikTapArg.NumberOfDrops, (int)quikTapArg.Place));
        }


        private void Consume(MlgOperationArgumentRSSIReceived arg)
        {
            if (arg == null) return;
            // Convert.ToByte rounds fractional values and throws OverflowException for values
            // outside 0 to 255.
            OnPropertyChanged(new InstrumentPropertyEventArgs(KnownProperties.QubeRssi.ToString(), Convert.ToByte(arg.StrenghtPercentage), (int)arg.Place));
        }

        private void Consume(MlgOperationArgumentBatteryStatus arg)
        {
            if (arg == null) return;
            // The state of charge goes through the same byte conversion, so values above 255 or
            // below 0 throw.
            OnPropertyChanged(new InstrumentPropertyEventArgs(KnownProperties.QubeBattery.ToString(), Convert.ToByte(arg.StateOfCharge), (int)arg.Place));
        }

        /// <summary>
        /// Only the Offline state raises events. It sets battery and RSSI to zero so that stale
        /// readings are cleared, and every other state is ignored.
        /// </summary>
        private void Consume(MlgOperationArgumentWirelessModuleState arg)
        {
            if (arg == null) return;
            if (arg.State == WirelessPlaceState.Offline)
            {
                OnPropertyChanged(new InstrumentPropertyEventArgs(KnownProperties.QubeBattery.ToString(), (byte)0, (int)arg.Place));
                OnPropertyChanged(new InstrumentPropertyEventArgs(KnownProperties.QubeRssi.ToString(), (byte)0, (int)arg.Place));
            }
        }

        /// <summary>
        /// Creates a new prober on each call and returns its result for the target.
        /// </summary>
        private CommunicationType GetCommunicationType(object target)
        {
            return new CommunicationTypeProber().GetCommunicationType(target);
        }

        /// <summary>
        /// Maps the service-side ResultState onto the instrument-side enum of the same name, using
        /// a new translator on each call.
        /// </summary>
        private Cynerix.iM2.Instrument.Common.ResultState GetResultState(Cynerix.MultilabGlobal.Service.General.State.ResultState resultState)
        {
            return new ResultStateTranslator().GetResultState(resultState);
        }

        /// <summary>
        /// Converts a Places value into the integer place index that all place and channel event
        /// arguments carry, using a new translator on each call.
        /// </summary>
        private int GetPlaceIndex(Places place)
        {
            return new PlaceIndexTranslator().GetPlaceIndex(place);
        }
        #endregion


        #region IInstrumentCallback

        /// <remarks>Not used in MLG context</remarks>
        public void DataRead(DataBufferEventArgs e)
        {}
        
        /// <remarks>Not used in MLG context</remarks>
        public void LogMessageReceived(MessageEventArgs e)
        {}
        #endregion

        #region IInstrumentEvents

        /// <summary>
        /// Each event is raised through the matching On method below, and all of them run
        /// synchronously on the thread that called Consume.
        /// </summary>
        public event EventHandler<InstrumentEventArgs> NewApplication;
        public event EventHandler<InstrumentEventArgs> MeasurementStarted;
        public event EventHandler<InstrumentEventArgs> MeasurementStopped;
        public event EventHandler<InstrumentSampleEventArgs> NewSample;
        public event EventHandler<InstrumentResultEventArgs> NewResult;
        public event EventHandler<InstrumentPropertyEventArgs> PropertyChanged;

        /// <remarks>Not used in MLG context</remarks>
        public event EventHandler<DateTimeEventArgs> TwinCatRestarted;

        /// <summary>
        /// The handler is copied to a local first, so an unsubscribe on another thread between the
        /// null check and the call cannot cause a null reference.
        /// </summary>
        protected virtual void OnNewApplication(InstrumentEventArgs e)
        {
            var handler = NewApplication;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnMeasurementStarted(InstrumentEventArgs e)
        {
            var handler = MeasurementStarted;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnMeasurementStopped(InstrumentEventArgs e)
        {
            var handler = MeasurementStopped;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnNewSample(InstrumentSampleEventArgs e)
        {
            var handler = NewSample;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnNewResult(InstrumentResultEventArgs e)
        {
            var handler = NewResult;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Raised for both place-level and channel-level updates, since ChannelPropertyEventArgs
        /// values are passed through this same event.
        /// </summary>
        protected virtual void OnPropertyChanged(InstrumentPropertyEventArgs e)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnTwinCatRestarted(DateTimeEventArgs e)
        {
            var handler = TwinCatRestarted;
            if (handler != null)
            {
                handler(this, e);
            }
        }   

        #endregion
    }
}
