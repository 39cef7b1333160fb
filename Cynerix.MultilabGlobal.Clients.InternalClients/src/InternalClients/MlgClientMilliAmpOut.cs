/*
 * Drives four analog output channels through ADS from measurement results. ConfigPort stores the
 * settings for the matching communication type. ExecuteSend runs on the base class's worker thread
 * and scales each mapped variable of the given place into the output range, or writes an error
 * value when the result is not valid. StopAll and the start of a measurement reset channels to the
 * minimum threshold; StopAll also drops the settings, so later sends write nothing until
 * ConfigPort runs again. All four operations take _settingsLock, because ExecuteSend runs on the
 * worker thread while the others are called directly.
 */
using System;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Telegrams.Data;
using Cynerix.MultilabGlobal.Telegrams.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Ads;
using Cynerix.MultilabGlobal.Ads.EventsArgs;
using Cynerix.MultilabGlobal.Ads.Enums;

namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
    public class MlgClientMilliAmpOut : MlgClientLevel2SenderBase
    {        
        /// <summary>
        /// Null until ConfigPort accepts an argument for this communication type, and null again
        /// after StopAll; every method that writes channels checks it under _settingsLock.
        /// </summary>
        private Service.General.DataEntities.MilliAmpOutSetting _settings;
        /// <summary>
        /// Taken from the same settings argument; when false, ExecuteSend ignores checkmate
        /// measurements.
        /// </summary>
        private bool _onCheckmate;
        private Service.General.Enums.CommunicationType _comType;
        private readonly object _settingsLock = new object();
        
        private string VariableName
        {
            get
            {
                // Produces a second format string: for MaOut1 it is "Internal
                // Automation.Outputs.MilliAmp1Channel{0}", for any other type the same with 2, and
                // callers fill {0} with the channel number 1 to 4.
                return string.Format(_variableFormat, (_comType == Service.General.Enums.CommunicationType.MaOut1) ? "1" : "2") + "{0}";
            }
        }

        private const string _variableFormat = "Internal Automation.Outputs.MilliAmp{0}Channel";

        public MlgClientMilliAmpOut(Service.General.Enums.CommunicationType communicationType)
        {
            _comType = communicationType;
        }

        public override ActionResult StopAll()
        {
            // The lock covers the whole if block; all four channels go to MinThreshold and the
            // settings are then dropped.
            lock (_settingsLock)
            if(_settings != null)
            {
                for (int i = 1;i < 5;i++)
                {
                    SetValue(string.Format(VariableName,i.ToString()),_settings.MinThreshold);
                }

                _settings = null;
            }

            return ActionResult.Done;
        }

        public override ActionResult MeasurementStatusChanged(MlgOperationArgumentMeasurement arg)
        {
           lock (_settingsLock)
           if(_settings != null)
           {
               // Only the start of a measurement resets channels, and only those whose mapping
               // points to the measured place; Mappings[i-1] requires at least four mappings.
               if (arg.State == Service.General.Enums.MeasurementState.StartMeasuring)
               {
                   for (int i = 1; i < 5; i++)
                   {
                       if (_settings.Mappings[i-1].Place == arg.Place)
                       {
                           SetValue(string.Format(VariableName, i.ToString()), _settings.MinThreshold);
                       }
                   }
               }
           }

            return ActionResult.Done;
        }

        public override ActionResult ConfigPort(MlgOperationArgumentOutputSettings conf)
        {
            lock (_settingsLock)
            if (conf is MlgOperationArgumentOutputSettingsMaOut && (conf as MlgOperationArgumentOutputSettingsMaOut).CommunicationType == _comType)
            {
                _settings =  (conf as MlgOperationArgumentOutputSettingsMaOut).Settings;
                _onCheckmate = conf.OnCheckMate;

                // Each newly configured channel starts at MinThreshold.
                for (int i = 1; i < 5; i++)
                    SetValue(string.Format(VariableName, i.ToString()), _settings.MinThreshold);
            }

            return ActionResult.Done;
        }

        protected override ActionResult ExecuteSend(Service.General.Place.Places place, TelegramData data, Service.General.Enums.CommunicationType requestedCommunicationType, string requestedTelegramString = null, System.Dynamic.ExpandoObject AdditionalData = null)
        {
            lock (_settingsLock)
            if (_settings != null)
            {
                // A checkmate measurement is processed only when _onCheckmate allows it; other
                // measurements always are.
                if (!data[place].IsCheckmateMeasurement || (data[place].IsCheckmateMeasurement && _onCheckmate))
                {
                    // The channel number follows the mapping's position in the list, so i advances
                    // for every mapping, matched or not.
                    int i = 1;
                    foreach (var mapping in _settings.Mappings)
                    {
                        if (mapping.Place == place)
                        {
                            // A mapping whose DisplayName has no matching variable leaves its
                            // channel unchanged.
                            var result = data[place].Variables.Find(v => v.DisplayName == mapping.DisplayName);

                            if (result != null)
                            {
                                if (result.State != Service.General.State.ResultState.Valid)
                                {
                                    switch (_settings.ErrorMode)
                                    {
                                        case Service.General.Enums.MilliAmpErrorMode.MaxThreshold:
                                            SetValue(string.Format(VariableName, i.ToString()), _settings.MaxThreshold);
                                            break;
                                        case Service.General.Enums.MilliAmpErrorMode.MinThreshold:
                                            SetValue(string.Format(VariableName, i.ToString()), _settings.MinThreshold);
                                            break;
                                        case Service.General.Enums.MilliAmpErrorMode.ZeroThreshold:
                                            SetValue(string.Format(VariableName, i.ToString()), 0);
                                            break;
                                        // An unlisted error mode writes nothing, so the channel
                                        // keeps its previous value.
                                        default:
                                            break;
                                    }
                                }
                                else
                                {

                                    // Out-of-range values are clamped to the output thresholds
                                    // instead of being extrapolated.
                                    if (result.Value > mapping.MaxThreshold.Value)
                                    {
                                        SetValue(string.Format(VariableName, i.ToString()), _settings.MaxThreshold);
                                    }
                                    else if (result.Value < mapping.MinThreshold.Value)
                                    {
                                        SetValue(string.Format(VariableName, i.ToString()), _settings.MinThreshold);
                                    }
                                    else
                                    {
                                        // Linear map from the mapping's range onto the output
                                        // range: with a mapping range of 0 to 100, an output range
                                        // of 4 to 20 and a value of 50, the result is 0.5 * 16 + 4
                                        // = 12.
                                        SetValue(string.Format(VariableName, i.ToString()), ((result.Value - mapping.MinThreshold.Value) / (mapping.MaxThreshold.Value - mapping.MinThreshold.Value)) * (_settings.MaxThreshold - _settings.MinThreshold) + _settings.MinThreshold);
                                    }
                                }
                            }
                        }

                        i++;
                    }
                }
            }

            return ActionResult.Done;
        }

        private void SetValue(string variableName,double value)
        {
            // Scales so that 20.0 becomes 32767; for 12 the product is 19660.2, which rounds to
            // 19660. Convert.ToInt16 rounds to nearest and throws OverflowException when the
            // product falls outside the short range.
            short val = Convert.ToInt16((32767.0 / 20) * value);

            Ads.AdsManager.WriteAny((int)AdsPort.TCProcessImage, variableName, val);
        }
    }
}
