/*
 * Configures the PLC's lance-position input for two places over ADS and relays what the PLC
 * reports. The static constructor can subscribe to four PLC variables, and it keeps their
 * notification handles in fields. AdsNotificationReceived compares incoming handles against those
 * fields to tell position updates from milliampere-signal updates. Configure first disables both
 * places, then writes mode and scaling variables for each active communication marked for lance
 * input and sets a per-place flag. That flag gates both the position callback and
 * GetCurrentPosition, so positions are stored, logged and forwarded only for configured places.
 * The shared position dictionary is guarded by locking on the dictionary itself.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

using Cynerix.iM2.General.Utils;
using Cynerix.MultilabGlobal.Ads;
using Cynerix.MultilabGlobal.Ads.Enums;
using Cynerix.MultilabGlobal.Ads.EventsArgs;
using Cynerix.MultilabGlobal.Clients.Classes;

using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.Instrument.Instrument;

using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Service.Instrument.Component
{
    public static class LanceInputManager
    {
        #region Private fields
        /// <summary>
        /// Notification handles for the two position variables and the two mA signal variables.
        /// HookUpAllTwincatEvents overwrites the initial extreme values, and
        /// AdsNotificationReceived compares each incoming handle against these fields.
        /// </summary>
        private static int _place1Identifier;

        private static int _place2Identifier;

        private static int _place1MaValueIdentifier;

        private static int _place2MaValueIdentifier;

        /// <summary>
        /// Set only at the end of Configure(place, ...) and cleared by DisableAllLanceInput. While
        /// false, position notifications for the place are ignored and GetCurrentPosition returns
        /// null.
        /// </summary>
        private static bool _place1ProcessInput;

        private static bool _place2ProcessInput;

        /// <summary>
        /// Time a raw position was last forwarded to clients for each place. It limits forwarding
        /// to roughly once per second per place.
        /// </summary>
        private static DateTime _place1LastSent;

        private static DateTime _place2LastSent;

        private static CancellationTokenSource _cts;

        /// <summary>
        /// Latest position per place. Every read and write in this class locks on this dictionary.
        /// </summary>
        private static readonly Dictionary<Places, LancePosition> _currentPositions;

        private static LockingObject _currentPositionsLock;
        #endregion Private fields

        #region Public fields and Properties
        /// <summary>
        /// Valid position range per place. Both bounds are 0.0 until Configure reads them from the
        /// current parameter values.
        /// </summary>
        public static Dictionary<Places, double> MinValidLancePosition;

        public static Dictionary<Places, double> MaxValidLancePosition;
        #endregion Public fields and Properties

        #region ADS TwinCAT Constants
        private const int _plcServicePort = 801;

        /// <summary>
        /// PLC variable names. {0} is filled with (int)place when the variable is an array, or with
        /// the digit "1" or "2" when the name itself carries the place number.
        /// </summary>
        private const string _placeLanceInputMode = ".PlaceLanceInputMode[{0}]";

        private const string _mAMinPosition = ".Place{0}MaMinPosition";

        private const string _maMaxPosition = ".Place{0}MaMaxPosition";

        private const string _mAMinSignal = ".Place{0}MaMinValue";

        private const string _maMaxSignal = ".Place{0}MaMaxValue";

        private const string _profibusModuleLanceInput = ".ProfibusModuleLanceInput";

        private const string _profinetModuleLanceInput = ".ProfinetModuleLanceInput";

        private const string _bcdLanceUseInverseLogic = ".BcdLanceUseInverseLogic";

        private const string _bcdLanceInvertResult = ".BcdLanceInvertResult";

        private const string _lanceInputEndianness = ".Level2LanceInputEndianness[{0}]";

        private const string _level2LanceInputCalculationMode = ".Level2LanceInputCalculationMode[{0}]";

        private const string _multiplier = ".Level2LanceInputMultiplier[{0}]";

        private const string _pulse_PulseInputMin = ".Level2LancePulseInput_PulseMin[{0}]";

        private const string _pulse_PulseInputMax = ".Level2LancePulseInput_PulseMax[{0}]";

        private const string _pulse_PositionMin = ".Level2LancePulseInput_PositionMin[{0}]";

        private const string _pulse_PositionMax = ".Level2LancePulseInput_PositionMax[{0}]";
        #endregion ADS TwinCAT Constants

        #region Constructor
        /// <summary>
        /// Positions start as Error stamped with DateTime.MinValue, so nothing looks like a real
        /// reading before the PLC reports one. The last-sent times start at the current time, so no
        /// raw position is forwarded during the first second after type initialization.
        /// </summary>
        static LanceInputManager()
        {
            _place1Identifier = Int32.MinValue;
            _place2Identifier = Int32.MaxValue;
            _place1MaValueIdentifier = Int32.MaxValue;
            _place2MaValueIdentifier = Int32.MaxValue;
            _place1ProcessInput = false;
            _place2ProcessInput = false;
            _place1LastSent = DateTime.Now;
            _place2LastSent = DateTime.Now;
            _currentPositions = new Dictionary<Places, LancePosition>()
            {
                {Places.Place1, new LancePosition(DateTime.MinValue, LancePosition.Error) }
                ,{ Places.Place2 , new LancePosition(DateTime.MinValue, LancePosition.Error) }
            };
            _currentPositionsLock = new LockingObject();
            MinValidLancePosition = new Dictionary<Places, double>() { { Places.Place1, 0.0 }, { Places.Place2, 0.0 } };
            MaxValidLancePosition = new Dictionary<Places, double>() { { Places.Place1, 0.0 }, { Places.Place2, 0.0 } };

            // Subscribes at type initialization only when ConnectDAQ reads true. Otherwise the
            // handles keep their initial values and nothing is registered with the PLC.
            if (ConfigurationFile.readBool("ConnectDAQ", true))
            {
                HookUpAllTwincatEvents();
            }
        }

        /// <summary>
        /// Releases the four notification handles on the PLC port. The handle fields themselves
        /// keep their old values.
        /// </summary>
        public static void CleanUpAllTwincatEvents()
        {
            AdsManager.RemoveVariableHandle(_plcServicePort, _place1Identifier);
            AdsManager.RemoveVariableHandle(_plcServicePort, _place2Identifier);
            AdsManager.RemoveVariableHandle(_plcServicePort, _place1MaValueIdentifier);
            AdsManager.RemoveVariableHandle(_plcServicePort, _place2MaValueIdentifier);
        }

        public static void HookUpAllTwincatEvents()
        {
            _cts = new CancellationTokenSource();
            // A single callback serves all four subscriptions and tells them apart by the handles
            // stored below.
            AdsManager.AdsNotification(_plcServicePort, AdsNotificationReceived);

            // Position variables notify on change and mA signals notify cyclically, with 4 and 100
            // passed as the cycle arguments. Each subscription covers three doubles, or 24 bytes.
            _place1Identifier = AdsManager.AddDeviceNotification(_plcServicePort, ".Place1Lance",
                sizeof(double) * 3, TransferMode.OnChange, 4, 0, null);

            _place2Identifier = AdsManager.AddDeviceNotification(_plcServicePort, ".Place2Lance",
                sizeof(double) * 3, TransferMode.OnChange, 4, 0, null);

            _place1MaValueIdentifier = AdsManager.AddDeviceNotification(_plcServicePort, ".Place1MaInputSignal",
                sizeof(double) * 3, TransferMode.Cyclic, 100, 0, null);

            _place2MaValueIdentifier = AdsManager.AddDeviceNotification(_plcServicePort, ".Place2MaInputSignal",
                sizeof(double) * 3, TransferMode.Cyclic, 100, 0, null);
        }

        /// <summary>
        /// Rebuilds lance input for both places from the active communication settings, writing PLC
        /// variables on every call.
        /// </summary>
        public static void Configure()
        {
            // Disabling first means a place no longer backed by an active lance-input device stays
            // off, with an Error position.
            DisableAllLanceInput();

            CommunicationPlace place;
            Communication activeDevice;
            // The active devices are copied into an array with ToArray before the loop. When
            // several devices target the same place, each later one rewrites the same PLC
            // variables, so the last one in the list sets the mode.
            foreach (Communication cLO in (from c in SystemConfigurator.Instance.CurrentCommunicationSettings
                                           where c.IsActive
                                           select c).ToArray())
            {
                activeDevice = cLO;
                if (!activeDevice.UseForLanceInput)
                    continue;
               
                place = activeDevice.LanceInputStation;
                // Station A maps to Place1, B to Place2 and AB to both. Any other station is
                // skipped.
                switch (place)
                {
                    case CommunicationPlace.CommunicationPlaceA:
                        {
                            Configure(Places.Place1, activeDevice);
                        }
                        break;
                    case CommunicationPlace.CommunicationPlaceB:
                        {
                            Configure(Places.Place2, activeDevice);
                        }
                        break;
                    case CommunicationPlace.CommunicationPlaceAB:
                        {
                            Configure(Places.Place1, activeDevice);
                            Configure(Places.Place2, activeDevice);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        public static LancePosition GetCurrentPosition(Places place)
        {
            // An unconfigured place gives null rather than its stored Error position.
            if (place == Places.Place1 && !_place1ProcessInput)
                return null;
            if (place == Places.Place2 && !_place2ProcessInput)
                return null;

            // Takes the same lock as the notification callback, so the returned entry is not
            // replaced while its timestamp, position and state are being logged.
            lock (_currentPositions)
            {
                LancePosition resultPosition = _currentPositions[place];
                MlgLogger.Instance.WriteLogEntryAssync(string.Format("GetCurrentPosition;{0};{1:MM/dd/yyyy HH:mm:ss.ffff};{2};{3}",
                    place, resultPosition.Timestamp, resultPosition.Position, resultPosition.State), CategorySource.Instrument, TraceEventType.Information, PriorityFilter.Automation);

                return resultPosition;
            }
        }
        #endregion Constructor
        #region Helper Methods
        private static void DisableAllLanceInput()
        {
            // Writes mode -1 to entries 0 and 1 of the PLC mode array, then clears both process
            // flags and resets the stored positions to match.
            AdsManager.WriteAny(_plcServicePort, string.Format(_placeLanceInputMode, 0), -1);
            AdsManager.WriteAny(_plcServicePort, string.Format(_placeLanceInputMode, 1), -1);
            _place1ProcessInput = false;
            _place2ProcessInput = false;
            lock (_currentPositions)
            {
                _currentPositions[Places.Place1] = new LancePosition(DateTime.MinValue, LancePosition.Error);
                _currentPositions[Places.Place2] = new LancePosition(DateTime.MinValue, LancePosition.Error);
            }
        }

        private static void Configure(Places place, Communication communication)
        {
            // The place's valid range comes from parameters 273 and 274 of that place's current
            // parameter set.
            MinValidLancePosition[place] = SystemConfigurator.Instance.GetCurrentParameterValues[place][273].ParamDecimalValue.Value;
            MaxValidLancePosition[place] = SystemConfigurator.Instance.GetCurrentParameterValues[place][274].ParamDecimalValue.Value;

            // Get Pulse Inputs
            LanceInputSettings lanceInputSettings = LanceInputSettings.GetByCommunicationId(communication.CommunicationId);
            // Pulse settings are written only when a LanceInputSettings record exists for this
            // communication. Otherwise the PLC variables keep whatever values they held.
            if (lanceInputSettings != null)
            {
                // The calculation mode written to the PLC is 1 when pulse counting is used and 0
                // otherwise. The values for the chosen place are picked from the Place1 or Place2
                // set.
                byte usePulse = lanceInputSettings.UsePulseCount ? (byte) 1 : (byte) 0;
                double multiplier;
                int min, max, minPos, maxPos;
                if (place == Places.Place1)
                {
                    multiplier = lanceInputSettings.MultiplierPlace1;
                    min = lanceInputSettings.MinPulseInputPlace1;
                    max = lanceInputSettings.MaxPulseInputPlace1;
                    minPos = lanceInputSettings.MinPulseValuePlace1;
                    maxPos = lanceInputSettings.MaxPulseValuePlace1;
                }
                else
                {
                    multiplier = lanceInputSettings.MultiplierPlace2;
                    min = lanceInputSettings.MinPulseInputPlace2;
                    max = lanceInputSettings.MaxPulseInputPlace2;
                    minPos = lanceInputSettings.MinPulseValuePlace2;
                    maxPos = lanceInputSettings.MaxPulseValuePlace2;
                }
                AdsManager.WriteAny(_plcServicePort, string.Format(_level2LanceInputCalculationMode, (int) place), usePulse);
                AdsManager.WriteAny(_plcServicePort, string.Format(_multiplier, (int) place), multiplier);
                AdsManager.WriteAny(_plcServicePort, string.Format(_pulse_PulseInputMin, (int) place), min);
                AdsManager.WriteAny(_plcServicePort, string.Format(_pulse_PulseInputMax, (int) place), max);
                AdsManager.WriteAny(_plcServicePort, string.Format(_pulse_PositionMin, (int) place), minPos);
                AdsManager.WriteAny(_plcServicePort, string.Format(_pulse_PositionMax, (int) place), maxPos);
            }


            // Get Lance Input Byte Order
            byte endianness = (byte) communication.InputRegisterByteOrder;

            // Each type writes its own mode number: mA 1, Profibus 2, Modbus TCP 3, Profinet 4,
            // digital 5, pulse counter 6. Profibus and Profinet also set their module variable to
            // 1 or 2. Every type except mA and digital passes the byte order read above.
            switch (communication.CommunicationType)
            {
                case CommunicationType.MaIn1:
                    {
                        // The mA variables carry the place number in their names, so they take the
                        // digit string rather than the array index.
                        string placeNr = place == Places.Place1 ? "1" : "2";

                        // The mA setting's minimum and maximum position and signal values for the
                        // selected place are written to that place's PLC variables.
                        MilliAmpInSetting mAInSetting =
                            MilliAmpInSetting.SelectByCommunicationId(communication.CommunicationId);

                        //enable milliampere input 
                        AdsManager.WriteAny(_plcServicePort, string.Format(_placeLanceInputMode, (int) place), 1);
                        AdsManager.WriteAny(_plcServicePort, string.Format(_mAMinPosition, placeNr),
                            (place == Places.Place1
                                ? mAInSetting.MinInputValuePlace1
                                : mAInSetting.MinInputValuePlace2));
                        AdsManager.WriteAny(_plcServicePort, string.Format(_maMaxPosition, placeNr),
                            (place == Places.Place1
                                ? mAInSetting.MaxInputValuePlace1
                                : mAInSetting.MaxInputValuePlace2));
                        AdsManager.WriteAny(_plcServicePort, string.Format(_mAMinSignal, placeNr),
                            (place == Places.Place1
                                ? mAInSetting.MinMaInputSignalPlace1
                                : mAInSetting.MinMaInputSignalPlace2));
                        AdsManager.WriteAny(_plcServicePort, string.Format(_maMaxSignal, placeNr),
                            (place == Places.Place1
                                ? mAInSetting.MaxMaInputSignalPlace1
                                : mAInSetting.MaxMaInputSignalPlace2));
                    }
                    break;
                case CommunicationType.Profibus1:
                    {
                        //enable profibus input 
                        AdsManager.WriteAny(_plcServicePort, string.Format(_placeLanceInputMode, (int) place), 2);
                        AdsManager.WriteAny(_plcServicePort, _profibusModuleLanceInput, 1);
                        AdsManager.WriteAny(_plcServicePort, string.Format(_lanceInputEndianness, (int) place),
                            endianness);
                    }
                    break;
                case CommunicationType.Profibus2:
                    {
                        //enable profibus input 
                        AdsManager.WriteAny(_plcServicePort, string.Format(_placeLanceInputMode, (int) place), 2);
                        AdsManager.WriteAny(_plcServicePort, _profibusModuleLanceInput, 2);
                        AdsManager.WriteAny(_plcServicePort, string.Format(_lanceInputEndianness, (int) place),
                            endianness);
                    }
                    break;
                case CommunicationType.ModbusTcp:
                    {
                        AdsManager.WriteAny(_plcServicePort, string.Format(_placeLanceInputMode, (int) place), 3);
                        AdsManager.WriteAny(_plcServicePort, string.Format(_lanceInputEndianness, (int) place),
                            endianness);
                    }
                    break;
                case CommunicationType.Profinet1:
                    {
                        // enable profinet input
                        AdsManager.WriteAny(_plcServicePort, string.Format(_placeLanceInputMode, (int) place), 4);
                        AdsManager.WriteAny(_plcServicePort, _profinetModuleLanceInput, 1);
                        AdsManager.WriteAny(_plcServicePort, string.Format(_lanceInputEndianness, (int) place),
                            endianness);
                    }
                    break;
                case CommunicationType.Profinet2:
                    {
                        // enable profinet input
                        AdsManager.WriteAny(_plcServicePort, string.Format(_placeLanceInputMode, (int) place), 4);
                        AdsManager.WriteAny(_plcServicePort, _profinetModuleLanceInput, 2);
                        AdsManager.WriteAny(_plcServicePort, string.Format(_lanceInputEndianness, (int) place),
                            endianness);
                    }
                    break;
                case CommunicationType.DigitalIn:
                    {
                        // The inverse-logic and invert-result variables are not per place. If both
                        // places use digital input, the last device configured sets them.
                        DigitalInSetting digitalInSetting =
                            DigitalInSetting.SelectByCommunicationId(communication.CommunicationId);
                        AdsManager.WriteAny(_plcServicePort, string.Format(_placeLanceInputMode, (int) place), 5);
                        AdsManager.WriteAny(_plcServicePort, _bcdLanceUseInverseLogic,
                            digitalInSetting.UseInverseLogic);
                        AdsManager.WriteAny(_plcServicePort, _bcdLanceInvertResult, digitalInSetting.InvertResult);
                    }
                    break;

                case CommunicationType.PulseCounterLance:
                    {
                        AdsManager.WriteAny(_plcServicePort, string.Format(_placeLanceInputMode, (int) place), 6);
                        AdsManager.WriteAny(_plcServicePort, string.Format(_lanceInputEndianness, (int) place),
                            endianness);
                    }
                    break;
                default:
                    // An unknown type throws after any pulse settings were written but before the
                    // place's flag is set. The place therefore stays unprocessed, and the
                    // exception leaves Configure() without reaching later devices.
                    throw new NotImplementedException(
                        "This communication type is not yet implemented for lance input");
            }

            // Only after this point do notifications and GetCurrentPosition use this place.
            if (place == Places.Place1)
                _place1ProcessInput = true;
            else if (place == Places.Place2)
                _place2ProcessInput = true;
        }

        /// <summary>
        /// Runs for every notification on the registered port and dispatches by handle. Position
        /// handles are honoured only while their place is configured, but mA handles are forwarded
        /// regardless of configuration.
        /// </summary>
        private static void AdsNotificationReceived(object e, NotificationEventArgs args)
        {
            if (args.NotificationHandle == _place1Identifier && _place1ProcessInput)
            {
                LancePosition lancePosition = AdsManager.GetLancePosition(args);

                // A position within 0.001 of Int32.MaxValue is replaced by LancePosition.Error
                // before it is stored or sent.
                if (Math.Abs(lancePosition.Position - Int32.MaxValue) < 0.001)
                {
                    lancePosition.Position = LancePosition.Error;
                }


                lock (_currentPositions)
                {
                    MlgLogger.Instance.WriteLogEntryAssync(string.Format("ADS Notification;{0};{1:MM/dd/yyyy HH:mm:ss.ffff};{2};{3}", Places.Place1.ToString(), lancePosition.Timestamp, lancePosition.Position, lancePosition.State),
                        CategorySource.Instrument, TraceEventType.Information, PriorityFilter.Automation);

                    _currentPositions[Places.Place1] = lancePosition;

                    // Every notification updates the stored position, but clients get a value at
                    // most about once per second. For example, with the last send at 10.0 s, a
                    // value at 10.8 s is only stored and the first one after 11.0 s is sent. A
                    // last change inside the window reaches clients only when a later notification
                    // arrives.
                    if (DateTime.Now > _place1LastSent.AddSeconds(1.0d))
                    {
                        var argument = new MlgOperationArgumentRawLancePositionChanged
                        {
                            Place = Places.Place1,
                            LancePosition = lancePosition.Position
                        };
                        MlgClientManager.Instance.Execute(argument);
                        MlgLogger.Instance.WriteLogEntryAssync(string.Format("Sent RawLancePosition for {0}", Places.Place1),
                            CategorySource.Instrument, TraceEventType.Information, PriorityFilter.Automation);
                        _place1LastSent = DateTime.Now;
                    }

                }
            }
            else if (args.NotificationHandle == _place2Identifier && _place2ProcessInput)
            {
                // Same handling as Place1, with Place2's own last-sent time.
                LancePosition lancePosition = AdsManager.GetLancePosition(args);

                if (Math.Abs(lancePosition.Position - Int32.MaxValue) < 0.001)
                {
                    lancePosition.Position = LancePosition.Error;
                }

                lock (_currentPositions)
                {
                    MlgLogger.Instance.WriteLogEntryAssync(string.Format("ADS Notification;{0};{1:MM/dd/yyyy HH:mm:ss.ffff};{2};{3}", Places.Place2.ToString(), lancePosition.Timestamp, lancePosition.Position, lancePosition.State),
                        CategorySource.Instrument, TraceEventType.Information, PriorityFilter.Automation);

                    _currentPositions[Places.Place2] = lancePosition;

                    if (DateTime.Now > _place2LastSent.AddSeconds(1.0d))
                    {
                        var argument = new MlgOperationArgumentRawLancePositionChanged
                        {
                            Place = Places.Place2,
                            LancePosition = lancePosition.Position
                        };
                        MlgClientManager.Instance.Execute(argument);
                        MlgLogger.Instance.WriteLogEntryAssync(string.Format("Sent RawLancePosition for {0}", Places.Place2),
                            CategorySource.Instrument, TraceEventType.Information, PriorityFilter.Automation);
                        _place2LastSent = DateTime.Now;
                    }
                }
            }
            else if (args.NotificationHandle == _place1MaValueIdentifier)
            {
                // Converts the raw integer to milliamps as raw / 2047.9375 + 4. Raw 0 gives 4.0
                // and raw 32767 gives 20.0, because 2047.9375 × 16 = 32767. Validity comes from a
                // separate synchronous read of the place's error flag inside this callback.
                var value = new mAInValue
                {
                    CurrentValue = AdsManager.ReadInt32(args)/2047.9375d + 4,
                    IsValid = !(bool) AdsManager.ReadAny(_plcServicePort, ".Place1MaInputError", typeof (bool))
                };

                var argument = new MlgOperationArgumentMaInValueChanged
                {
                    Place = Places.Place1,
                    Value = value
                };

                MlgClientManager.Instance.Execute(argument);
            }
            else if (args.NotificationHandle == _place2MaValueIdentifier)
            {
                // Same conversion and validity read, using Place2's error flag.
                var value = new mAInValue
                {
                    CurrentValue = AdsManager.ReadInt32(args)/2047.9375d + 4,
                    IsValid = !(bool) AdsManager.ReadAny(_plcServicePort, ".Place2MaInputError", typeof (bool))
                };

                var argument = new MlgOperationArgumentMaInValueChanged
                {
                    Place = Places.Place2,
                    Value = value
                };

                MlgClientManager.Instance.Execute(argument);
            }
        }
        #endregion Helper Methods
    }
}
