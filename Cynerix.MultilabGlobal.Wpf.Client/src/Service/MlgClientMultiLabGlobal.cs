using System;
using System.Collections.Generic;
using System.Diagnostics;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Clients.Classes.Base;
using Cynerix.MultilabGlobal.Service.General.Application;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Instrument;
using Cynerix.MultilabGlobal.Service.General.Instrument.State;
using Cynerix.MultilabGlobal.Service.General.Lamp;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;

namespace Cynerix.MultilabGlobal.Wpf.Client.Service
{
    /// <summary>
    /// The service callbacks of one place, as events for the screens. The service pushes operation
    /// arguments (duplex WCF, see MlgClientBase); arguments of another place are ignored, the others
    /// (instrument state, user warnings, PINs, presets) reach every place's handler. Events are
    /// raised on the UI thread (App.Current.Context).
    /// </summary>
    [CLSCompliant(false)]
    public class MlgClientMultiLabGlobal : MlgClientBase
    {
        public delegate void MeasurementStatus(Places place, MeasurementState measurementState, DateTime measurementTime);
        public delegate void EvaluatedResultReceived(EvaluatedResult evaluatedResult);
        public delegate void CalculatedResultReceived(List<CalculatedResult> calculatedResultList);
        public delegate void ApplicationInfoReceived(ApplicationInfo info);
        public delegate void PlaceConfigChanged(PlaceInformation information);
        public delegate void Started();
        public delegate void Stopped(DateTime measurementEndTime);
        public delegate void SendSamples(List<ChannelSample> channelSamplelist);
        public delegate void SendRawSample(List<InstrumentSampleValue> rawSampleList, double lancePosition);
        public delegate void ApplicationError(ErrorCode errCode);
        public delegate void WirelessModuleState(WirelessPlaceState wirelessPlaceState);
        public delegate void WirelessSafetyChanged(InstrumentEntity instrumentEntity);
        public delegate void UserWarningsHasChanged(List<UserWarning> data);
        public delegate void SystemHasUserWarnings(bool state);
        public delegate void StationModeChanged(InstrumentMode stationMode);
        public delegate void OffsetAdjustReceived(Places place, List<MlgOperationArgumentOffsetAdjustReceived.Offset> offset);
        public delegate void MeasurementSavedOnServer(MeasurementInfoView data);
        public delegate void MeasurementLampsState(Lamps lamp);
        public delegate void InstrumentStateChanged(InstrumentState state, string actionKey);
        public delegate void SettingPresetReceived(List<SettingPreset> settingpreset);
        public delegate void PinChangedReceived(LevelCodes levelCode, string pinHash);

        public event MeasurementStatus MeasurementStatusEventHandler;
        public event EvaluatedResultReceived EvaluatedResultEventHandler;
        public event CalculatedResultReceived CalculatedResultEventHandler;
        public event ApplicationInfoReceived ApplicationInfoEventHandler;
        public event PlaceConfigChanged PlaceConfigChangedEventHandler;
        public event Started StartedEventHandler;
        public event Stopped StoppedEventHandler;
        public event SendSamples SendSamplesEventHandler;
        public event SendRawSample SendRawSampleEventHandler;
        public event ApplicationError ApplicationErrorEventHandler;
        public event WirelessModuleState WirelessModuleStateEventHandler;
        public event WirelessSafetyChanged WirelessSafetyChangedEventHandler;
        public event UserWarningsHasChanged UserWarningsChangedEventHandler;
        public event SystemHasUserWarnings SystemHasUserWarningsEventHandler;
        public event StationModeChanged StationModeChangedEventHandler;
        public event OffsetAdjustReceived OffsetAdjustReceivedEventHandler;
        public event MeasurementSavedOnServer MeasurementSavedOnServerEventHandler;
        public event MeasurementLampsState LampsStateEventHandler;
        public event InstrumentStateChanged InstrumentStateChangedEventHandler;
        public event SettingPresetReceived SettingPresetReceivedEventHandler;
        public event PinChangedReceived PinChangedReceivedEventHandler;

        public MlgClientMultiLabGlobal(Places place)
        {
            Place = place;
        }

        public Places Place { get; private set; }

        protected override void FillDelegate()
        {
            MlgClientOperationsAll += Handle;
            RegisterInterest(typeof(MlgOperationArgumentMeasurement));
            RegisterInterest(typeof(MlgOperationArgumentEvaluatedResult));
            RegisterInterest(typeof(MlgOperationArgumentCalculatedResult));
            RegisterInterest(typeof(MlgOperationArgumentApplicationInfo));
            RegisterInterest(typeof(MlgOperationArgumentPlaceConfigChanged));
            RegisterInterest(typeof(MlgOperationArgumentSamples));
            RegisterInterest(typeof(MlgOperationArgumentRawSamples));
            RegisterInterest(typeof(MlgOperationArgumentApplicationError));
            RegisterInterest(typeof(MlgOperationArgumentWirelessModuleState));
            RegisterInterest(typeof(MlgOperationArgumentWirelessSafety));
            RegisterInterest(typeof(MlgOperationArgumentUserWarningsChanged));
            RegisterInterest(typeof(MlgOperationArgumentOffsetAdjustReceived));
            RegisterInterest(typeof(MlgOperationArgumentMeasurementSaved));
            RegisterInterest(typeof(MlgOperationArgumentAutomationData));
            RegisterInterest(typeof(MlgOperationArgumentSystemState));
            RegisterInterest(typeof(MlgOperationArgumentSettingPreset));
            RegisterInterest(typeof(MlgOperationArgumentPinChanged));
            base.FillDelegate();
        }

        /// <summary>
        /// Called on a WCF thread: the argument is handed to the UI thread. A failing handler is
        /// logged and does not stop later callbacks.
        /// </summary>
        protected override void InvokeOperations(MlgOperationArgumentBase operationArgument)
        {
            App.Current.Context.Post(arg =>
            {
                try
                {
                    base.InvokeOperations((MlgOperationArgumentBase)arg);
                }
                catch (Exception ex)
                {
                    MlgLogger.Instance.WriteLogEntryAssync(ex, "MlgClientMultiLabGlobal callback failed", TraceEventType.Error, PriorityFilter.ErrorLine);
                }
            }, operationArgument);
        }

        private void Handle(MlgOperationArgumentBase argument)
        {
            var placeArgument = argument as MlgOperationArgumentPlaceBase;
            if (placeArgument != null && placeArgument.Place != Place)
                return;

            if (argument is MlgOperationArgumentMeasurement)
            {
                var a = (MlgOperationArgumentMeasurement)argument;
                MeasurementStatusEventHandler?.Invoke(a.Place, a.State, a.Timestamp);
                if (a.State == MeasurementState.StartMeasuring)
                    StartedEventHandler?.Invoke();
                else if (a.State == MeasurementState.WaitingProbeRemoval)
                    StoppedEventHandler?.Invoke(a.Timestamp);
            }
            else if (argument is MlgOperationArgumentEvaluatedResult)
                EvaluatedResultEventHandler?.Invoke(((MlgOperationArgumentEvaluatedResult)argument).EvaluatedResult);
            else if (argument is MlgOperationArgumentCalculatedResult)
                CalculatedResultEventHandler?.Invoke(((MlgOperationArgumentCalculatedResult)argument).CalculatedResultList);
            else if (argument is MlgOperationArgumentApplicationInfo)
                ApplicationInfoEventHandler?.Invoke(((MlgOperationArgumentApplicationInfo)argument).ApplicationInformation);
            else if (argument is MlgOperationArgumentPlaceConfigChanged)
            {
                var a = (MlgOperationArgumentPlaceConfigChanged)argument;
                PlaceInformation information = Place == Places.Place2 ? a.Place2 : a.Place1;
                if (information != null)
                    PlaceConfigChangedEventHandler?.Invoke(information);
                StationModeChangedEventHandler?.Invoke(Utils.GetCurrentDisplaySetting().StationMode);
            }
            else if (argument is MlgOperationArgumentSamples)
                SendSamplesEventHandler?.Invoke(((MlgOperationArgumentSamples)argument).ChannelSamplelist);
            else if (argument is MlgOperationArgumentRawSamples)
            {
                var a = (MlgOperationArgumentRawSamples)argument;
                if (a.Place == Place)
                    SendRawSampleEventHandler?.Invoke(a.InstrumentSampleValueList, a.LancePosition);
            }
            else if (argument is MlgOperationArgumentApplicationError)
                ApplicationErrorEventHandler?.Invoke(((MlgOperationArgumentApplicationError)argument).Error);
            else if (argument is MlgOperationArgumentWirelessModuleState)
                WirelessModuleStateEventHandler?.Invoke(((MlgOperationArgumentWirelessModuleState)argument).State);
            else if (argument is MlgOperationArgumentWirelessSafety)
                WirelessSafetyChangedEventHandler?.Invoke(((MlgOperationArgumentWirelessSafety)argument).InstrumentEntity);
            else if (argument is MlgOperationArgumentUserWarningsChanged)
            {
                List<UserWarning> warnings = ((MlgOperationArgumentUserWarningsChanged)argument).UserWarnings ?? new List<UserWarning>();
                UserWarningsChangedEventHandler?.Invoke(warnings);
                SystemHasUserWarningsEventHandler?.Invoke(warnings.Count > 0);
            }
            else if (argument is MlgOperationArgumentOffsetAdjustReceived)
            {
                var a = (MlgOperationArgumentOffsetAdjustReceived)argument;
                OffsetAdjustReceivedEventHandler?.Invoke(a.Place, a.ReturnedOffsets);
            }
            else if (argument is MlgOperationArgumentMeasurementSaved)
            {
                MeasurementInfoView data = ((MlgOperationArgumentMeasurementSaved)argument).MeasurementData;
                if (data != null && data.Place == Place)
                    MeasurementSavedOnServerEventHandler?.Invoke(data);
            }
            else if (argument is MlgOperationArgumentAutomationData)
            {
                var a = (MlgOperationArgumentAutomationData)argument;
                LampsStateEventHandler?.Invoke(new Lamps { Green = a.Green, Yellow = a.Yellow, Red = a.Red, Blue = a.Blue, HornOrBlueLamp = a.Horn });
            }
            else if (argument is MlgOperationArgumentSystemState)
            {
                var a = (MlgOperationArgumentSystemState)argument;
                InstrumentStateChangedEventHandler?.Invoke(a.CurrentState, a.ActionKey);
            }
            else if (argument is MlgOperationArgumentSettingPreset)
                SettingPresetReceivedEventHandler?.Invoke(((MlgOperationArgumentSettingPreset)argument).PresetChanged);
            else if (argument is MlgOperationArgumentPinChanged)
            {
                var a = (MlgOperationArgumentPinChanged)argument;
                PinChangedReceivedEventHandler?.Invoke(a.SecurityLevelCode, a.PinCodeHash);
            }
        }
    }
}
