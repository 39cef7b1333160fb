/*
 * Turns operation arguments into per-place outputs: sections of the shared StatusWord, digital
 * output pins and AC output lines written over ADS, and resets of the evaluation, error, bath
 * level and QuikTap bytes. FillDelegate hooks three handlers onto MlgClientOperationsAll.
 * HandleArgument sends every argument except place configuration changes to ProcessArgument. Under
 * a lock, ProcessArgument runs early pin writes, all status-section updates, late pin writes, AC
 * outputs and byte resets in a fixed order, then announces one StatusWord change if any section
 * moved. In single-station mode each place argument is processed again as an XML-cloned copy for
 * Place2. Separately, the two digital-input bytes are read on ADS change notifications or on
 * request, and troubleshooting requests write and read back the 16 digital outputs, while
 * GeneralClearNeeded decides when sections, pins and bytes return to idle.
 */
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Clients.Classes.Base;
using Cynerix.MultilabGlobal.Service.General;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Probe;
using Cynerix.MultilabGlobal.Service.General.Status;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.General.DigitalInputVariables;
using Cynerix.iM2.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Cynerix.MultilabGlobal.Ads;
using Cynerix.MultilabGlobal.Ads.Enums;
using Cynerix.MultilabGlobal.Ads.EventsArgs;

namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
    /// <summary>
    /// Everything below is keyed by the Place of the incoming argument, so the two places are
    /// handled independently; only the single-station mirroring and the troubleshooting path touch
    /// both places' pins at once.
    /// </summary>
    public class MlgClientStatusAndDigitalIO : MlgClientInternal
    {
        /// <summary>
        /// Read by HandleGenericArgument for every argument to decide whether a place argument is
        /// replayed for Place2; only HandleArgument writes it.
        /// </summary>
        private bool _isSingleStationSetup = false;

        /// <summary>
        /// The digital-input notification is registered here, so its handle exists before any
        /// configuration argument arrives; events are dropped until _processDivarInput is switched
        /// on.
        /// </summary>
        public MlgClientStatusAndDigitalIO()
        {
            registerADSDigitalIn();
        }

        #region delegates

        /// <summary>
        /// The three handlers each filter by argument type themselves, so every one of them sees
        /// each argument delivered through MlgClientOperationsAll; the RegisterInterest calls name
        /// the argument types this client asks to receive.
        /// </summary>
        protected override void FillDelegate()
        {
            base.FillDelegate();
            //register On All Operations
            MlgClientOperationsAll += HandleArgument;
            MlgClientOperationsAll += HandleTroubleshootIO;
            MlgClientOperationsAll += HandleArgumentConfigureDigitalIn;

            //Register all interested
            RegisterInterest(typeof(MlgOperationArgumentMeasurement));
            RegisterInterest(typeof(MlgOperationArgumentEvaluatedResult));
            RegisterInterest(typeof(MlgOperationArgumentProbeDetected));
            RegisterInterest(typeof(MlgOperationArgumentBathLevelDetected));
            RegisterInterest(typeof(MlgOperationArgumentApplicationError));
            RegisterInterest(typeof(MlgOperationArgumentAutomationData));
            RegisterInterest(typeof(MlgOperationArgumentAutomationRedBlinking));
            RegisterInterest(typeof(MlgOperationArgumentCheckmate));
            RegisterInterest(typeof(MlgOperationArgumentResetStatusAndDIO));
            RegisterInterest(typeof(MlgOperationArgumentLanceInsulation));
            RegisterInterest(typeof(MlgOperationArgumentPlaceConfigChanged));
            RegisterInterest(typeof(MlgOperationArgumentWirelessModuleState));
            RegisterInterest(typeof(MlgOperationArgumentTroubleshootIORequest));
            RegisterInterest(typeof(MlgOperationArgumentOutputSettingsDigitalIn));
            RegisterInterest(typeof(MlgOperationArgumentTriggerDioTransmissionComplete));       
            RegisterInterest(typeof(MlgOperationArgumentLevel2Stop));       
        }


        /// <summary>
        /// Builds the change notice from the current StatusWord content of the place and dispatches
        /// it through the client manager. ProcessArgument calls it at most once per argument, after
        /// all sections are updated; LanceInsulation calls it itself because its section change
        /// does not feed anyChange.
        /// </summary>
        private void StatusWordChanged(Places place)
        {
            MlgOperationArgumentStatusWordChanged arg = StatusWord.StatusWordChanged(place);
            MlgClientManager.Instance.Execute(arg);
        }


        #endregion

        #region DIO



        /// <summary>
        /// Per place, whether the last automation data drove the shared AC output (offset 3 for
        /// Place1, 7 for Place2) as a blue lamp rather than a horn; AcOutHornOrBlue reads it when a
        /// later clear arrives. The four keys are filled up front so reads by place find an entry.
        /// </summary>
        private volatile Dictionary<Places, bool> _blueLampOnAcOut = new Dictionary<Places, bool>() {
            { Places.Place1, false },
            { Places.Place2, false },
            { Places.All, false },
            { Places.Undefined, false }
           };


        /// <summary>
        /// Holder for per-place output flags; Probe starts as NoProbe and the bool fields as false.
        /// </summary>
        protected internal class OutputStatus
        {
            public bool RedOn;
            public bool GreenOn;
            public bool DAQStopped;
            public bool IsMeasuring;
            public ProbeType Probe = ProbeType.NoProbe;
        }

        /// <summary>
        /// Per-place digital output offsets 0 to 7; CalculateDcOutPinId adds the place value times
        /// 8, so each place owns a block of eight consecutive pin ids.
        /// </summary>
        protected internal enum DC_OUT_PINS
        {
            Red = 0,     //  0
            Yellow = 1,  //  1
            Green = 2,   //  2
            Error = 3,   //  3

            Carbon = 4,   //  4
            BathLvl = 5, //  5
            EMF = 6,     //  6
            TxdComplete = 7//  7
        }

        /// <summary>
        /// Example: a place whose enum value is 1 with pin Green (2) gives 1 * 8 + 2 = 10, which
        /// SetDigitalOutPin then writes at offset 0x46 + 10.
        /// </summary>
        private int CalculateDcOutPinId(Places place, DC_OUT_PINS pin)
        {
            return ((int)place * 8) + (int)pin;
        }

        /// <summary>
        /// Sets Digital Out
        /// </summary>
        /// <param name="dcOutNumber">0-7, Place2: 8-15</param>
        /// <param name="value">true or false</param>
        private void SetDigitalOutPin(int dcOutNumber, bool value)
        {
            // Failures are logged at technical priority and swallowed, so one failed pin write
            // does not stop the remaining steps of ProcessArgument.
            try
            {

                // The write runs inside an ExecutionLogger scope named with the pin id under the
                // Automation category.
                using (new ExecutionLogger("Set DIO " + dcOutNumber, CategorySource.Automation))
                {
                    // Pin id n lands at offset 0x46 + n in index group 0xF030;
                    // GetDigitalOutPinValue reads back the same address, so both must change
                    // together.
                    SafeAds((int)AdsPort.MLGVariables, 0xF030, 0x46 + dcOutNumber, value);
                }
            }
            catch (Exception ex)
            {
                MlgLogger.Instance.WriteLogEntryAssync(ex, " SetDigitalOutPin(int dcOutNumber, bool value) ", System.Diagnostics.TraceEventType.Error, PriorityFilter.Technical);
            }
        }

        #endregion

        #region Handle Argument

        /// <summary>
        /// A place configuration change only refreshes the single-station flag and never reaches
        /// ProcessArgument, so it changes no lamp, pin or status section; every other argument goes
        /// through HandleGenericArgument.
        /// </summary>
        private void HandleArgument(MlgOperationArgumentBase argument)
        {
            MlgOperationArgumentPlaceConfigChanged placeConfigChanged = argument as MlgOperationArgumentPlaceConfigChanged;
            if (placeConfigChanged == null)
            {
                HandleGenericArgument(argument);
            }
            else
            {
                // The setup is read fresh on each change event, so the flag follows the station
                // mode current at that moment.
                BasicSetup setup = BasicSetup.GetCurrentSetup();
                // Only SingleStationMode counts as single-station. Until the first configuration-change
                // event arrives, the flag stays false and nothing is mirrored.
                _isSingleStationSetup = (setup.StationMode == InstrumentMode.SingleStationMode);
            }
        }

        /// <summary>
        /// The original argument is processed first for its own place; only afterwards, in
        /// single-station mode, a copy retargeted to Place2 goes through ProcessArgument, so both
        /// places show the same lamps, pins and status. Arguments that are not place arguments are
        /// processed once only.
        /// </summary>
        private void HandleGenericArgument(MlgOperationArgumentBase argument)
        {
            ProcessArgument(argument);
            if (_isSingleStationSetup)
            {
                MlgOperationArgumentPlaceBase opArgPlaceBase = argument as MlgOperationArgumentPlaceBase;
                if (opArgPlaceBase != null)
                {
                    MlgOperationArgumentPlaceBase place2Copy = null;
                    try
                    {
                        // An XML round trip yields an independent object, so setting Place2 on it
                        // leaves the original argument's Place untouched; the runtime type of the
                        // argument has to be XML-serialisable for this to work.
                        XmlSerializer ser = new XmlSerializer(opArgPlaceBase.GetType());
                        string xml = String.Empty;
                        using (StringWriter sw = new StringWriter())
                        {
                            ser.Serialize(sw, opArgPlaceBase);
                            xml = sw.ToString();
                        }
                        using (StringReader sr = new StringReader(xml))
                        {
                            place2Copy = ser.Deserialize(sr) as MlgOperationArgumentPlaceBase;
                        }
                        // Retargeting is the only change made to the copy; lamp, probe and error
                        // fields stay as received.
                        place2Copy.Place = Places.Place2;
                    }
                    catch (Exception e)
                    {
                        // Any failure while copying leaves this handler as an ApplicationException
                        // carrying the original exception, unlike failures inside ProcessArgument;
                        // by then the original place has already been processed.
                        throw new ApplicationException("failure duplicating data for Place2 in SinglaStationMode: " + e.Message, e);
                    }
                    if (place2Copy != null)
                    {
                        ProcessArgument(place2Copy);
                    }
                }
            }

        }


        /// <summary>
        /// Work happens only when the argument is non-null and AdsCommandWriter reports the
        /// instrument in its normal state; otherwise the argument has no effect. Any exception
        /// inside is logged and does not reach the caller.
        /// </summary>
        private void ProcessArgument(MlgOperationArgumentBase argument)
        {
            bool anyChange = false;
            try
            {
                if (argument != null && AdsCommandWriter.InstrumentIsInNormalState)
                {
                    // The lock keeps the fixed sequence for one argument, including the Place2
                    // copy, from interleaving with another thread's. The status functions below
                    // are joined with the non-short-circuit | so every one of them runs even after
                    // an earlier one reports a change; with || the later sections would be
                    // skipped.
                    lock (this)
                    {
                        //execute dio and things which have to be reset before first status word

                        DioRedLamp(argument);
                        DioYellowLamp(argument);
                        DioBathLevel(argument);

                        //execute status commands
                        anyChange |= StatusRedLamp(argument) |
                        StatusYellowLamp(argument) |
                        StatusGreenLamp(argument) |
                        StatusError(argument) |
                        StatusCarbon(argument) |
                        StatusBathLevel(argument) |
                        StatusEMF(argument) |
                        StatusDataComplete(argument) |
                        StatusLinesOpen(argument) |
                        StatusDDL(argument) |
                        StatusCeloxSlag(argument) |
                        StatusHorn(argument) |
                        StatusProbeType(argument) |
                        StatusWirelessModule(argument) |
                        StatusBlinking(argument)
                        ;

                        //execute dio and things which have to be reset after last statusword
                        DioGreenLamp(argument);
                        // These pins are written after the status chain; for a clear argument they
                        // drop to false in the same pass that clears their status sections.
                        DioError(argument);
                        DioCarbon(argument);
                        DioEMF(argument);
                        DioDataComplete(argument);

                        //ACOutPins
                        AcOutRed(argument);
                        AcOutYellow(argument);
                        AcOutGreen(argument);
                        AcOutHornOrBlue(argument);

                        // These set the checkmate evaluation bit, the lance-insulation warning and
                        // error-byte bits; only LanceInsulation announces its own status change.
                        CheckmateDetected(argument);
                        LanceInsulation(argument);
                        MeasurementError(argument);

                        //not connected to any displayed value only to have the possibility to reset
                        EvaluationByteReset(argument);
                        // Each reset acts only when GeneralClearNeeded holds with green-off
                        // counted, that is a probe removal with the red section false, red On with
                        // the stored probe char for no probe, or green Off in a status mode.
                        ErrorByteReset(argument);
                        BathLevelEmfInfoByteReset(argument);
                        QuikTapStatusByteReset(argument);

                        if (anyChange)
                        {
                            // Sent once per argument after every section is updated, so listeners
                            // see the final state instead of one notice per section.
                            StatusWordChanged(((MlgOperationArgumentPlaceBase)argument).Place);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                MlgLogger.Instance.WriteLogEntryAssync(ex, "Status, DIO, AC", System.Diagnostics.TraceEventType.Error, PriorityFilter.Technical);
            }
        }

        /// <summary>
        /// Runs for each argument but acts only when GeneralClearNeeded is true, which only
        /// probe-detected and automation-data arguments can make it.
        /// </summary>
        private void EvaluationByteReset(MlgOperationArgumentBase argument)
        {
            if (GeneralClearNeeded(argument))
            {
                EvaluationByte.Instance.ResetAll(((MlgOperationArgumentPlaceBase)argument).Place);
            }
        }

        /// <summary>
        /// Same trigger as EvaluationByteReset, but reaches the place through an as-cast and does
        /// nothing when the argument is not a place argument.
        /// </summary>
        private void BathLevelEmfInfoByteReset(MlgOperationArgumentBase argument)
        {
            if (GeneralClearNeeded(argument))
            {
                MlgOperationArgumentPlaceBase plArg = argument as MlgOperationArgumentPlaceBase;
                if (plArg != null)
                {
                    BathLevelEmfInfoByte.Instance.ResetAll(plArg.Place);
                }
            }
        }

        /// <summary>
        /// Clears the whole QuikTap status byte of the place under the same trigger.
        /// </summary>
        private void QuikTapStatusByteReset(MlgOperationArgumentBase argument)
        {
            if (GeneralClearNeeded(argument))
            {
                MlgOperationArgumentPlaceBase plArg = argument as MlgOperationArgumentPlaceBase;
                if (plArg != null)
                {
                    QuikTapStatusByte.Instance.ResetAll(plArg.Place);
                }
            }
        }

        /// <summary>
        /// Clears every error bit of the place, including those MeasurementError sets, when the
        /// place returns to idle.
        /// </summary>
        private void ErrorByteReset(MlgOperationArgumentBase argument)
        {
            if (GeneralClearNeeded(argument))
            {
                ErrorByte.Instance.ResetAll(((MlgOperationArgumentPlaceBase)argument).Place);
            }
        }

        /// <summary>
        /// Sets only the checkmate bit of the place's evaluation byte; it stays set until
        /// EvaluationByteReset clears the whole byte.
        /// </summary>
        private void CheckmateDetected(MlgOperationArgumentBase operationarg)
        {
            if (operationarg != null)
            {
                if (operationarg is MlgOperationArgumentCheckmate)
                {
                    MlgOperationArgumentCheckmate a = (MlgOperationArgumentCheckmate)operationarg;
                    EvaluationByte.Instance.SetValue(a.Place, EvaluationByte.CM, true);
                }
            }
        }

        /// <summary>
        /// The warning is set when the resistance of channel 0 or channel 1 is below
        /// InsulationResistorZero, and cleared when both are at or above it or when the list is
        /// null or has fewer than two readings. Example: readings 5 and 20 with a zero of 10 give 5
        /// &lt; 10, so the warning is set. The old value is read first so a change can be announced
        /// here.
        /// </summary>
        private void LanceInsulation(MlgOperationArgumentBase operationArgument)
        {
            if (operationArgument != null)
            {
                if (operationArgument is MlgOperationArgumentLanceInsulation)
                {
                    MlgOperationArgumentLanceInsulation lanceInsulation = (MlgOperationArgumentLanceInsulation)operationArgument;
                    bool oldStatusVal = StatusWord.Instance.GetValue<bool>(lanceInsulation.Place, StatusWord.LnsWarningSection);
                    if (lanceInsulation.PlaceChannelResistances != null
                        && lanceInsulation.PlaceChannelResistances.Count >= 2)
                    {
                        if (lanceInsulation.PlaceChannelResistances[0] < lanceInsulation.InsulationResistorZero
                            || lanceInsulation.PlaceChannelResistances[1] < lanceInsulation.InsulationResistorZero)
                        {
                            StatusWord.Instance.SetValue(lanceInsulation.Place, StatusWord.LnsWarningSection, true);
                        }
                        else
                        {
                            StatusWord.Instance.SetValue(lanceInsulation.Place, StatusWord.LnsWarningSection, false);
                        }
                    }
                    else
                    {
                        StatusWord.Instance.SetValue(lanceInsulation.Place, StatusWord.LnsWarningSection, false);
                    }
                    if (StatusWord.Instance.GetValue<bool>(lanceInsulation.Place, StatusWord.LnsWarningSection) != oldStatusVal)
                    {
                        StatusWordChanged(lanceInsulation.Place);
                    }
                }
            }
        }

        /// <summary>
        /// Maps application error codes onto the place's ErrorByte bits: TC_EVAL_TIMEOUT and
        /// NO_EVALUATION share NoEval, NO_PROBE and Q_TAP_DET share WirelessError, and ABORTED or
        /// any unlisted code sets nothing. Bits are only ever set here; ErrorByteReset clears them.
        /// </summary>
        public void MeasurementError(MlgOperationArgumentBase operationArgument)
        {
            if (operationArgument != null)
            {
                if (operationArgument is MlgOperationArgumentApplicationError)
                {
                    MlgOperationArgumentApplicationError error = (MlgOperationArgumentApplicationError)operationArgument;
                    switch (error.Error)
                    {
                        // Aborted runs leave the error byte as it is, in line with StatusError and
                        // DioError, which also ignore ABORTED.
                        case Service.General.Exception.ErrorHandling.ErrorCode.ABORTED:
                            break;
                        case Service.General.Exception.ErrorHandling.ErrorCode.NO_CJC:
                            ErrorByte.Instance.SetValue(error.Place, ErrorByte.NoCJC, true);
                            break;
                        case Service.General.Exception.ErrorHandling.ErrorCode.TC_EVAL_TIMEOUT:
                        case Service.General.Exception.ErrorHandling.ErrorCode.NO_EVALUATION:
                            ErrorByte.Instance.SetValue(error.Place, ErrorByte.NoEval, true);
                            break;
                        case Service.General.Exception.ErrorHandling.ErrorCode.WIRE_BREAK:
                            ErrorByte.Instance.SetValue(error.Place, ErrorByte.TCBreak, true);
                            break;
                        case Service.General.Exception.ErrorHandling.ErrorCode.NO_PROBE:
                        case Service.General.Exception.ErrorHandling.ErrorCode.Q_TAP_DET:
                            ErrorByte.Instance.SetValue(error.Place, ErrorByte.WirelessError, true);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        #endregion

        #region Status

        /// <summary>
        /// Only automation data whose mode has status touches the red section. Off stores true and
        /// On stores false; any other state leaves the section alone. SetValue's result flows into
        /// anyChange.
        /// </summary>
        private bool StatusRedLamp(MlgOperationArgumentBase argument)
        {
            MlgOperationArgumentAutomationData arg = argument as MlgOperationArgumentAutomationData;
            if (arg == null)
            {
                return false;
            }
            else
            {
                if (!arg.Mode.HasStatus)
                {
                    return false;
                }

                if (arg.Red == OnOffState.Off)
                {
                    return StatusWord.Instance.SetValue(arg.Place, StatusWord.RedSection, true);
                }
                else
                {
                    if (arg.Red == OnOffState.On)
                    {
                        return StatusWord.Instance.SetValue(arg.Place, StatusWord.RedSection, false);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same rule as StatusRedLamp for the yellow section: Off stores true, On stores false, and
        /// other states or status-less modes change nothing.
        /// </summary>
        private bool StatusYellowLamp(MlgOperationArgumentBase argument)
        {
            MlgOperationArgumentAutomationData arg = argument as MlgOperationArgumentAutomationData;
            if (arg == null)
            {
                return false;
            }
            else
            {
                if (!arg.Mode.HasStatus)
                {
                    return false;
                }

                if (arg.Yellow == OnOffState.Off)
                {
                    return StatusWord.Instance.SetValue(arg.Place, StatusWord.YellowSection, true);
                }
                else
                {
                    if (arg.Yellow == OnOffState.On)
                    {
                        return StatusWord.Instance.SetValue(arg.Place, StatusWord.YellowSection, false);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same rule for the green section. GeneralClearNeeded also treats green Off in a status
        /// mode as a clear, so the argument that sets this section true also clears the error,
        /// carbon, EMF and other sections in the same pass.
        /// </summary>
        private bool StatusGreenLamp(MlgOperationArgumentBase argument)
        {
            MlgOperationArgumentAutomationData arg = argument as MlgOperationArgumentAutomationData;
            if (arg == null)
            {
                return false;
            }
            else
            {
                if (!arg.Mode.HasStatus)
                {
                    return false;
                }

                if (arg.Green == OnOffState.Off)
                {
                    return StatusWord.Instance.SetValue((argument as MlgOperationArgumentAutomationData).Place, StatusWord.GreenSection, true);
                }
                else
                {
                    if (arg.Green == OnOffState.On)
                    {
                        return StatusWord.Instance.SetValue((argument as MlgOperationArgumentAutomationData).Place, StatusWord.GreenSection, false);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Blinking comes from the red-blinking argument and, unlike the lamp sections, has no
        /// status-mode check: Off stores true, On stores false.
        /// </summary>
        private bool StatusBlinking(MlgOperationArgumentBase argument)
        {
            MlgOperationArgumentAutomationRedBlinking arg = argument as MlgOperationArgumentAutomationRedBlinking;
            if (arg == null)
            {
                return false;
            }
            else
            {
                if (arg.Blinking == OnOffState.Off)
                {
                    return StatusWord.Instance.SetValue(arg.Place, StatusWord.BlinkActiveSection, true);
                }
                else
                {
                    if (arg.Blinking == OnOffState.On)
                    {
                        return StatusWord.Instance.SetValue(arg.Place, StatusWord.BlinkActiveSection, false);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A non-ABORTED error sets the error section and returns at once; otherwise the section is
        /// cleared when GeneralClearNeeded holds, such as a NoProbe detection while the red section
        /// is false.
        /// </summary>
        private bool StatusError(MlgOperationArgumentBase argument)
        {
            if (argument is MlgOperationArgumentApplicationError)
            {
                if (((MlgOperationArgumentApplicationError)argument).Error != ErrorCode.ABORTED)
                {
                    return StatusWord.Instance.SetValue(((MlgOperationArgumentApplicationError)argument).Place, StatusWord.ErrorSection, true);
                }
            }
            if (GeneralClearNeeded(argument))
            {
                return StatusWord.Instance.SetValue(((MlgOperationArgumentPlaceBase)argument).Place, StatusWord.ErrorSection, false);
            }
            return false;
        }

        /// <summary>
        /// Carbon measurement is flagged only for EconOCarb or Taptip probes while the application
        /// is enabled and the system operational; any other probe detection leaves it unchanged
        /// unless it counts as a clear.
        /// </summary>
        private bool StatusCarbon(MlgOperationArgumentBase argument)
        {
            if (argument is MlgOperationArgumentProbeDetected)
            {
                if (((MlgOperationArgumentProbeDetected)argument).ProbeType == ProbeType.EconOCarb
                    || ((MlgOperationArgumentProbeDetected)argument).ProbeType == ProbeType.Taptip)
                {
                    if (((MlgOperationArgumentProbeDetected)argument).ApplicationEnabled && ((MlgOperationArgumentProbeDetected)argument).SystemIsOperational)
                    {
                        return StatusWord.Instance.SetValue(((MlgOperationArgumentProbeDetected)argument).Place, StatusWord.CarbonMeasSection, true);
                    }
                }
            }
            if (GeneralClearNeeded(argument))
            {
                return StatusWord.Instance.SetValue(((MlgOperationArgumentPlaceBase)argument).Place, StatusWord.CarbonMeasSection, false);
            }
            return false;
        }

        /// <summary>
        /// A detected bath level sets the section; an undetected one falls through to the clear
        /// check, which is never true for a bath-level argument, so the section keeps its value.
        /// </summary>
        private bool StatusBathLevel(MlgOperationArgumentBase argument)
        {
            if (argument is MlgOperationArgumentBathLevelDetected)
            {
                if (((MlgOperationArgumentBathLevelDetected)argument).Detected)
                {

                    return StatusWord.Instance.SetValue(((MlgOperationArgumentBathLevelDetected)argument).Place, StatusWord.BathLevelSection, true);
                }
            }
            if (GeneralClearNeeded(argument))
            {
                return StatusWord.Instance.SetValue(((MlgOperationArgumentPlaceBase)argument).Place, StatusWord.BathLevelSection, false);
            }
            return false;
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this holds for an enabled, operational CeloxSlac
        /// detection, or for a measurement start at a place whose stored probe char is the first
        /// letter of ProbeTypeChar.S's name. DioEMF uses the same condition for the EMF pin.
        /// </summary>
        private bool StatusEMF(MlgOperationArgumentBase argument)
        {
            if (argument is MlgOperationArgumentProbeDetected && ((MlgOperationArgumentProbeDetected)argument).ProbeType == ProbeType.CeloxSlac && ((MlgOperationArgumentProbeDetected)argument).ApplicationEnabled &&
                ((MlgOperationArgumentProbeDetected)argument).SystemIsOperational ||
                argument is MlgOperationArgumentMeasurement && ((MlgOperationArgumentMeasurement)argument).State == MeasurementState.StartMeasuring &&
                StatusWord.Instance.GetValue<char>(((MlgOperationArgumentMeasurement)argument).Place, StatusWord.ProbeTypeCharSection).Equals(System.Enum.GetName(typeof(ProbeTypeChar), ProbeTypeChar.S)[0]))
            {
                return StatusWord.Instance.SetValue(((MlgOperationArgumentPlaceBase)argument).Place, StatusWord.EmfMeasSection, true);
            }
            if (GeneralClearNeeded(argument))
            {
                return StatusWord.Instance.SetValue(((MlgOperationArgumentPlaceBase)argument).Place, StatusWord.EmfMeasSection, false);
            }
            return false;
        }

        /// <summary>
        /// This class only ever clears the data-complete section; DioDataComplete sets the matching
        /// pin, but nothing here sets the section.
        /// </summary>
        private bool StatusDataComplete(MlgOperationArgumentBase argument)
        {
            if (GeneralClearNeeded(argument))
            {
                return StatusWord.Instance.SetValue(((MlgOperationArgumentPlaceBase)argument).Place, StatusWord.DataCompleteSection, false);
            }
            return false;
        }

        /// <summary>
        /// A known probe (neither NoProbe nor Unknown) on an operational system clears lines-open;
        /// NoProbe or Unknown sets it whatever the system state. A known probe with the system not
        /// operational changes nothing.
        /// </summary>
        private bool StatusLinesOpen(MlgOperationArgumentBase argument)
        {
            if (argument is MlgOperationArgumentProbeDetected && (((MlgOperationArgumentProbeDetected)argument).ProbeType != ProbeType.NoProbe)
                && ((MlgOperationArgumentProbeDetected)argument).ProbeType != ProbeType.Unknown
                && ((MlgOperationArgumentProbeDetected)argument).SystemIsOperational)
            {
                return StatusWord.Instance.SetValue(((MlgOperationArgumentProbeDetected)argument).Place, StatusWord.LinesOpenSection, false);
            }
            if (argument is MlgOperationArgumentProbeDetected)
            {
                if (((MlgOperationArgumentProbeDetected)argument).ProbeType == ProbeType.NoProbe || ((MlgOperationArgumentProbeDetected)argument).ProbeType == ProbeType.Unknown)
                {
                    return StatusWord.Instance.SetValue(((MlgOperationArgumentProbeDetected)argument).Place, StatusWord.LinesOpenSection, true);
                }
            }

            return false;
        }

        /// <summary>
        /// The DDL section is set for an enabled, operational Ddl probe and cleared on a general
        /// clear.
        /// </summary>
        private bool StatusDDL(MlgOperationArgumentBase argument)
        {
            if (argument is MlgOperationArgumentProbeDetected && ((MlgOperationArgumentProbeDetected)argument).ProbeType == ProbeType.Ddl && ((MlgOperationArgumentProbeDetected)argument).ApplicationEnabled
                && ((MlgOperationArgumentProbeDetected)argument).SystemIsOperational)
            {
                return StatusWord.Instance.SetValue(((MlgOperationArgumentProbeDetected)argument).Place, StatusWord.DDLSection, true);
            }
            if (GeneralClearNeeded(argument))
            {
                return StatusWord.Instance.SetValue(((MlgOperationArgumentPlaceBase)argument).Place, StatusWord.DDLSection, false);
            }
            return false;
        }

        /// <summary>
        /// Same pattern as StatusDDL, for the Celox probe type.
        /// </summary>
        private bool StatusCeloxSlag(MlgOperationArgumentBase argument)
        {
            if (argument is MlgOperationArgumentProbeDetected && ((MlgOperationArgumentProbeDetected)argument).ProbeType == ProbeType.Celox && ((MlgOperationArgumentProbeDetected)argument).ApplicationEnabled
                && ((MlgOperationArgumentProbeDetected)argument).SystemIsOperational)
            {
                return StatusWord.Instance.SetValue(((MlgOperationArgumentProbeDetected)argument).Place, StatusWord.CeloxSlagSection, true);
            }
            if (GeneralClearNeeded(argument))
            {
                return StatusWord.Instance.SetValue(((MlgOperationArgumentPlaceBase)argument).Place, StatusWord.CeloxSlagSection, false);
            }
            return false;
        }

        /// <summary>
        /// The horn section follows the lamp rule: status modes only, Off stores true, On stores
        /// false.
        /// </summary>
        private bool StatusHorn(MlgOperationArgumentBase argument)
        {
            MlgOperationArgumentAutomationData arg = argument as MlgOperationArgumentAutomationData;
            if (arg == null)
            {
                return false;
            }
            else
            {
                if (!arg.Mode.HasStatus)
                {
                    return false;
                }

                if (arg.Horn == OnOffState.Off)
                {
                    return StatusWord.Instance.SetValue(arg.Place, StatusWord.HornActiveSection, true);
                }
                else
                {
                    if (arg.Horn == OnOffState.On)
                    {
                        return StatusWord.Instance.SetValue(arg.Place, StatusWord.HornActiveSection, false);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Stores the probe as one char: NoProbe becomes the first letter of ProbeTypeChar.N's
        /// name, and any other type takes the first letter of the ProbeTypeChar member with the
        /// same number, so the two enums have to keep matching values. Nothing is stored unless the
        /// application is enabled and the system operational. StatusEMF, DioEMF and
        /// GeneralClearNeeded read this char back.
        /// </summary>
        private bool StatusProbeType(MlgOperationArgumentBase argument)
        {
            if (argument is MlgOperationArgumentProbeDetected && ((MlgOperationArgumentProbeDetected)argument).ApplicationEnabled
                && ((MlgOperationArgumentProbeDetected)argument).SystemIsOperational)
            {
                ProbeType t = ((MlgOperationArgumentProbeDetected)argument).ProbeType;
                if (t == ProbeType.NoProbe)
                {
                    return StatusWord.Instance.SetValue(((MlgOperationArgumentProbeDetected)argument).Place, StatusWord.ProbeTypeCharSection, ProbeTypeChar.N.ToString()[0]);
                }
                else
                {
                    return StatusWord.Instance.SetValue(((MlgOperationArgumentProbeDetected)argument).Place, StatusWord.ProbeTypeCharSection, System.Enum.GetName(typeof(ProbeTypeChar), (int)t)[0]);
                }
            }
            return false;
        }

        /// <summary>
        /// Stores true only for the Online state; every other state stores false.
        /// </summary>
        private bool StatusWirelessModule(MlgOperationArgumentBase argument)
        {
            MlgOperationArgumentWirelessModuleState arg = argument as MlgOperationArgumentWirelessModuleState;
            if (arg != null)
            {
                bool on = arg.State == WirelessPlaceState.Online;
                return StatusWord.Instance.SetValue(arg.Place, StatusWord.QubeOnlineSection, on);
            }
            return false;
        }

        #endregion
        #region DIO
        /// <summary>
        /// Runs before the status chain. Off drives the place's red pin true and On drives it
        /// false; either write stamps TimestampDataWrittenOnDIO and calls Set on TimestampSetOnDio
        /// of the argument. Other states write nothing.
        /// </summary>
        private void DioRedLamp(MlgOperationArgumentBase argument)
        {
            if (argument is MlgOperationArgumentAutomationData && ((MlgOperationArgumentAutomationData)argument).Red == OnOffState.Off)
            {
                SetDigitalOutPin(CalculateDcOutPinId(((MlgOperationArgumentPlaceBase)argument).Place, DC_OUT_PINS.Red), true);
                ((MlgOperationArgumentAutomationData)argument).TimestampDataWrittenOnDIO = DateTime.Now;
                ((MlgOperationArgumentAutomationData)argument).TimestampSetOnDio.Set();
            }
            if (argument is MlgOperationArgumentAutomationData && ((MlgOperationArgumentAutomationData)argument).Red == OnOffState.On)
            {
                SetDigitalOutPin(CalculateDcOutPinId(((MlgOperationArgumentPlaceBase)argument).Place, DC_OUT_PINS.Red), false);
                ((MlgOperationArgumentAutomationData)argument).TimestampDataWrittenOnDIO = DateTime.Now;
                ((MlgOperationArgumentAutomationData)argument).TimestampSetOnDio.Set();
            }
        }

        /// <summary>
        /// Same as DioRedLamp for the yellow pin, including the timestamp and the TimestampSetOnDio
        /// call.
        /// </summary>
        private void DioYellowLamp(MlgOperationArgumentBase argument)
        {
            if (argument is MlgOperationArgumentAutomationData && ((MlgOperationArgumentAutomationData)argument).Yellow == OnOffState.Off)
            {
                SetDigitalOutPin(CalculateDcOutPinId(((MlgOperationArgumentPlaceBase)argument).Place, DC_OUT_PINS.Yellow), true);
                ((MlgOperationArgumentAutomationData)argument).TimestampDataWrittenOnDIO = DateTime.Now;
                ((MlgOperationArgumentAutomationData)argument).TimestampSetOnDio.Set();
            }
            if (argument is MlgOperationArgumentAutomationData && ((MlgOperationArgumentAutomationData)argument).Yellow == OnOffState.On)
            {
                SetDigitalOutPin(CalculateDcOutPinId(((MlgOperationArgumentPlaceBase)argument).Place, DC_OUT_PINS.Yellow), false);
                ((MlgOperationArgumentAutomationData)argument).TimestampDataWrittenOnDIO = DateTime.Now;
                ((MlgOperationArgumentAutomationData)argument).TimestampSetOnDio.Set();
            }
        }

        /// <summary>
        /// Runs after the status chain. Unlike red and yellow it stamps TimestampDataWrittenOnDIO
        /// but does not call TimestampSetOnDio.Set.
        /// </summary>
        private void DioGreenLamp(MlgOperationArgumentBase argument)
        {
            if (argument is MlgOperationArgumentAutomationData && ((MlgOperationArgumentAutomationData)argument).Green == OnOffState.Off)
            {
                SetDigitalOutPin(CalculateDcOutPinId(((MlgOperationArgumentPlaceBase)argument).Place, DC_OUT_PINS.Green), true);
                ((MlgOperationArgumentAutomationData)argument).TimestampDataWrittenOnDIO = DateTime.Now;
            }
            if (argument is MlgOperationArgumentAutomationData && ((MlgOperationArgumentAutomationData)argument).Green == OnOffState.On)
            {
                SetDigitalOutPin(CalculateDcOutPinId(((MlgOperationArgumentPlaceBase)argument).Place, DC_OUT_PINS.Green), false);
                ((MlgOperationArgumentAutomationData)argument).TimestampDataWrittenOnDIO = DateTime.Now;
            }
        }

        /// <summary>
        /// Sets the error pin for non-ABORTED errors and clears it on a general clear, following
        /// StatusError's rule.
        /// </summary>
        private void DioError(MlgOperationArgumentBase argument)
        {
            if (argument is MlgOperationArgumentApplicationError && ((MlgOperationArgumentApplicationError)argument).Error != ErrorCode.ABORTED)
            {
                SetDigitalOutPin(CalculateDcOutPinId(((MlgOperationArgumentApplicationError)argument).Place, DC_OUT_PINS.Error), true);
            }
            if (GeneralClearNeeded(argument))
            {
                SetDigitalOutPin(CalculateDcOutPinId(((MlgOperationArgumentPlaceBase)argument).Place, DC_OUT_PINS.Error), false);
            }
        }

        /// <summary>
        /// The carbon pin follows StatusCarbon's rule: set for an enabled, operational EconOCarb or
        /// Taptip probe, cleared on a general clear.
        /// </summary>
        private void DioCarbon(MlgOperationArgumentBase argument)
        {
            if (argument is MlgOperationArgumentProbeDetected)
            {
                if (((MlgOperationArgumentProbeDetected)argument).ProbeType == ProbeType.EconOCarb
                    || ((MlgOperationArgumentProbeDetected)argument).ProbeType == ProbeType.Taptip)
                {
                    if (((MlgOperationArgumentProbeDetected)argument).ApplicationEnabled && ((MlgOperationArgumentProbeDetected)argument).SystemIsOperational)
                    {
                        SetDigitalOutPin(CalculateDcOutPinId(((MlgOperationArgumentProbeDetected)argument).Place, DC_OUT_PINS.Carbon), true);
                    }
                }
            }
            if (GeneralClearNeeded(argument))
            {
                SetDigitalOutPin(CalculateDcOutPinId(((MlgOperationArgumentPlaceBase)argument).Place, DC_OUT_PINS.Carbon), false);
            }
        }

        /// <summary>
        /// Runs before the status chain. A detection sets the BathLvl pin and
        /// OUT_Bath_Level_Temp_Found at the index given by the place's integer value, then stamps
        /// and signals the argument. A clear resets the pin and the found flag and writes 0 to
        /// OUT_Bath_Level_Temp for the place.
        /// </summary>
        private void DioBathLevel(MlgOperationArgumentBase argument)
        {
            if (argument is MlgOperationArgumentBathLevelDetected)
            {
                if (((MlgOperationArgumentBathLevelDetected)argument).Detected)
                {
                    SetDigitalOutPin(CalculateDcOutPinId(((MlgOperationArgumentBathLevelDetected)argument).Place, DC_OUT_PINS.BathLvl), true);
                    SafeAds((int)AdsPort.MLGVariables, System.String.Format(".OUT_Bath_Level_Temp_Found[{0}]", (int)((MlgOperationArgumentBathLevelDetected)argument).Place), true);
                    ((MlgOperationArgumentBathLevelDetected)argument).TimestampDataWrittenOnDIO = DateTime.Now;
                    ((MlgOperationArgumentBathLevelDetected)argument).TimestampSetOnDio.Set();
                }
            }
            if (GeneralClearNeeded(argument))
            {
                SetDigitalOutPin(CalculateDcOutPinId(((MlgOperationArgumentPlaceBase)argument).Place, DC_OUT_PINS.BathLvl), false);
                SafeAds((int)AdsPort.MLGVariables, System.String.Format(".OUT_Bath_Level_Temp_Found[{0}]", (int)((MlgOperationArgumentPlaceBase)argument).Place), false);
                SafeAds((int)AdsPort.MLGVariables, System.String.Format(".OUT_Bath_Level_Temp[{0}]", (int)((MlgOperationArgumentPlaceBase)argument).Place), 0);
            }
        }

        /// <summary>
        /// Same condition as StatusEMF, applied to the EMF pin after the status chain.
        /// </summary>
        private void DioEMF(MlgOperationArgumentBase argument)
        {
            if (argument is MlgOperationArgumentProbeDetected && ((MlgOperationArgumentProbeDetected)argument).ProbeType == ProbeType.CeloxSlac && ((MlgOperationArgumentProbeDetected)argument).ApplicationEnabled && ((MlgOperationArgumentProbeDetected)argument).SystemIsOperational ||
                argument is MlgOperationArgumentMeasurement && ((MlgOperationArgumentMeasurement)argument).State == MeasurementState.StartMeasuring &&
                StatusWord.Instance.GetValue<char>(((MlgOperationArgumentMeasurement)argument).Place, StatusWord.ProbeTypeCharSection).Equals(System.Enum.GetName(typeof(ProbeTypeChar), ProbeTypeChar.S)[0]))
            {
                SetDigitalOutPin(CalculateDcOutPinId(((MlgOperationArgumentPlaceBase)argument).Place, DC_OUT_PINS.EMF), true);
            }
            if (GeneralClearNeeded(argument))
            {
                SetDigitalOutPin(CalculateDcOutPinId(((MlgOperationArgumentPlaceBase)argument).Place, DC_OUT_PINS.EMF), false);
            }
        }

        /// <summary>
        /// The TxdComplete pin is set only by an explicit trigger argument and dropped on a general
        /// clear.
        /// </summary>
        private void DioDataComplete(MlgOperationArgumentBase argument)
        {
            if (argument is MlgOperationArgumentTriggerDioTransmissionComplete)
            {
                SetDigitalOutPin(CalculateDcOutPinId(((MlgOperationArgumentTriggerDioTransmissionComplete)argument).Place, DC_OUT_PINS.TxdComplete), true);
            }
            if (GeneralClearNeeded(argument))
            {
                SetDigitalOutPin(CalculateDcOutPinId(((MlgOperationArgumentPlaceBase)argument).Place, DC_OUT_PINS.TxdComplete), false);
            }
        }
        #endregion

        #region Digital IN
        /// <summary>
        /// Symbol of the 2-byte digital input image, used both by the change notification and by
        /// ProcessDigitalIn.
        /// </summary>
        const string VarI = "Internal Automation.Inputs.DigitalIn";
        /// <summary>
        /// Gate for digital input handling: false by default, set from settings arguments and
        /// cleared by a Level2 stop.
        /// </summary>
        bool _processDivarInput;
        /// <summary>
        /// Called once from the constructor; the handler is attached for the whole port.
        /// </summary>
        private void registerADSDigitalIn()
        {

            int digitalInNotification = AdsManager.AddDeviceNotification((int)AdsPort.TCProcessImage, VarI, 2, TransferMode.OnChange, 100, 100, null);
            AdsManager.AdsNotification((int)AdsPort.TCProcessImage, new AdsManager.NotificationHandler(delegate(object sender, NotificationEventArgs e)
            {
                // The handle check skips notifications for other variables on the same port, and
                // the gate keeps inputs from being stored while processing is off.
                if (e.NotificationHandle == digitalInNotification && _processDivarInput)
                {
                    ProcessDigitalIn();
                }
            }));
        }

        /// <summary>
        /// Digital input
        /// </summary>
        private void HandleArgumentConfigureDigitalIn(MlgOperationArgumentBase operationarg)
        {

            // Only a digital-input settings argument or a Level2 stop change the gate; every other
            // argument returns here. Once the gate is on, the inputs are read at once instead of
            // waiting for the next change notification; once it is off, the stored inputs go back
            // to their defaults.
            MlgOperationArgumentOutputSettingsDigitalIn arg;
            if ((arg = operationarg as MlgOperationArgumentOutputSettingsDigitalIn) != null)
            {
                _processDivarInput = arg.ProcessDivarInput;
            }
            else if (operationarg is MlgOperationArgumentLevel2Stop)
            {
                _processDivarInput = false;
            }
            else
            {
                return;
            }

            if (_processDivarInput)
            {
                ProcessDigitalIn();
            }
            else
            {
                DigitalInputInfo.Instance.ResetToDefaults();
            }
        }

        /// <summary>
        /// Reads the 16-bit input image and stores its two bytes as DIVAR1 and DIVAR2. BitConverter
        /// follows the machine's byte order; on a little-endian machine input 0x0301 gives DIVAR1 =
        /// 1 and DIVAR2 = 3. The raw word is returned for the troubleshooting response.
        /// </summary>
        private ushort ProcessDigitalIn()
        {
            ushort dInput = (ushort)AdsManager.ReadAny((int)AdsPort.TCProcessImage, VarI, typeof(ushort));
            Byte[] bytes = BitConverter.GetBytes(dInput);
            if (bytes != null && bytes.Count() == 2)
            {                
                DigitalInputInfo.Instance.StoreValue("DIVAR1", Convert.ToDouble(bytes[0]));
                DigitalInputInfo.Instance.StoreValue("DIVAR2", Convert.ToDouble(bytes[1]));
            }
            return dInput;
        }

        /// <summary>
        /// Builds the troubleshooting response from the current input word and the 16 output pins
        /// read back and packed by ByteConverter.GetValue, then sends it through the client
        /// manager.
        /// </summary>
        private void ProcessDigitalInAndOut()
        {
            ushort dInput = ProcessDigitalIn();

            List<bool> dOutputs = new List<bool>();

            // Pins 0 to 15 cover both eight-pin place blocks, read in order so pin i sits at list
            // index i.
            for (int i = 0; i < 16; i++)
            {
                dOutputs.Add(GetDigitalOutPinValue(i));
            }
            ushort dOutput = ByteConverter.GetValue(dOutputs);

            MlgClientManager.Instance.Execute(new MlgOperationArgumentTroubleshootIOResponse(dOutput, dInput));
        }

        /// <summary>
        /// A request carrying Out16 first writes all 16 pins from its bits (ByteConverter.GetBools
        /// has to yield at least 16 values), then reads back; a request without Out16 only reports
        /// the current state.
        /// </summary>
        private void HandleTroubleshootIO(MlgOperationArgumentBase operationarg)
        {
            if (operationarg != null)
            {
                if (operationarg is MlgOperationArgumentTroubleshootIORequest)
                {
                    ushort? pOut16 = ((MlgOperationArgumentTroubleshootIORequest)operationarg).Out16;

                    if (pOut16.HasValue)
                    {
                        List<bool> values = ByteConverter.GetBools(pOut16.Value);

                        for (int i = 0; i < 16; i++)
                        {
                            SetDigitalOutPin(i, values[i]);
                        }
                    }

                    ProcessDigitalInAndOut();
                }
            }
        }

        /// <summary>
        /// Reads the address SetDigitalOutPin writes; unlike the write, errors are not caught here
        /// and reach HandleTroubleshootIO's caller.
        /// </summary>
        private bool GetDigitalOutPinValue(int dcOutNumber)
        {
            return (bool)AdsManager.ReadAny((int)AdsPort.MLGVariables, 0xF030, 0x46 + dcOutNumber, typeof(bool));
        }

        #endregion

        #region ACOut

        /// <summary>
        /// AC outputs are fixed per place in the Output index group: offsets 0 to 3 for Place1 and
        /// 4 to 7 for Place2; any other place writes nothing. Red Off drives offset 0 or 4 true and
        /// On drives it false, the same Off-means-true mapping as the DC pins.
        /// </summary>
        private void AcOutRed(MlgOperationArgumentBase argument)
        {
            MlgOperationArgumentAutomationData arg = argument as MlgOperationArgumentAutomationData;
            if (arg == null)
            {
                return;
            }
            else
            {
                if (arg.Red == OnOffState.Off)
                {
                    if (arg.Place == Places.Place1)
                    {
                        SafeAds((int)AdsPort.TCProcessImage, (long)IndexGroup.Output, 0, true);
                    }
                    else
                        if (arg.Place == Places.Place2)
                        {
                            SafeAds((int)AdsPort.TCProcessImage, (long)IndexGroup.Output, 4, true);
                        }
                }

                if (arg.Red == OnOffState.On)
                {
                    if (arg.Place == Places.Place1)
                    {
                        SafeAds((int)AdsPort.TCProcessImage, (long)IndexGroup.Output, 0, false);
                    }
                    else
                        if (arg.Place == Places.Place2)
                        {
                            SafeAds((int)AdsPort.TCProcessImage, (long)IndexGroup.Output, 4, false);
                        }
                }
            }
        }

        /// <summary>
        /// Yellow lamp on AC offset 1 (Place1) or 5 (Place2), with the same mapping as AcOutRed.
        /// </summary>
        private void AcOutYellow(MlgOperationArgumentBase argument)
        {
            MlgOperationArgumentAutomationData arg = argument as MlgOperationArgumentAutomationData;
            if (arg == null)
            {
                return;
            }
            else
            {
                if (arg.Yellow == OnOffState.Off)
                {
                    if (arg.Place == Places.Place1)
                    {
                        SafeAds((int)AdsPort.TCProcessImage, (long)IndexGroup.Output, 1, true);
                    }
                    else
                        if (arg.Place == Places.Place2)
                        {
                            SafeAds((int)AdsPort.TCProcessImage, (long)IndexGroup.Output, 5, true);
                        }
                }

                if (arg.Yellow == OnOffState.On)
                {
                    if (arg.Place == Places.Place1)
                    {
                        SafeAds((int)AdsPort.TCProcessImage, (long)IndexGroup.Output, 1, false);
                    }
                    else
                        if (arg.Place == Places.Place2)
                        {
                            SafeAds((int)AdsPort.TCProcessImage, (long)IndexGroup.Output, 5, false);
                        }
                }
            }
        }

        /// <summary>
        /// Green lamp on AC offset 2 (Place1) or 6 (Place2), with the same mapping as AcOutRed.
        /// </summary>
        private void AcOutGreen(MlgOperationArgumentBase argument)
        {
            MlgOperationArgumentAutomationData arg = argument as MlgOperationArgumentAutomationData;
            if (arg == null)
            {
                return;
            }
            else
            {
                if (arg.Green == OnOffState.Off)
                {
                    if (arg.Place == Places.Place1)
                    {
                        SafeAds((int)AdsPort.TCProcessImage, (long)IndexGroup.Output, 2, true);
                    }
                    else
                        if (arg.Place == Places.Place2)
                        {
                            SafeAds((int)AdsPort.TCProcessImage, (long)IndexGroup.Output, 6, true);
                        }
                }

                if (arg.Green == OnOffState.On)
                {
                    if (arg.Place == Places.Place1)
                    {
                        SafeAds((int)AdsPort.TCProcessImage, (long)IndexGroup.Output, 2, false);
                    }
                    else
                        if (arg.Place == Places.Place2)
                        {
                            SafeAds((int)AdsPort.TCProcessImage, (long)IndexGroup.Output, 6, false);
                        }
                }
            }
        }

        /// <summary>
        /// Writes by index group and offset; on failure it prints the message to the console and
        /// returns, so callers go on with their next write.
        /// </summary>
        private void SafeAds(int port, long indexGroup, long offset, object value)
        {
            try
            {
                AdsManager.WriteAny(port, indexGroup, offset, value);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Same as the other overload, but addresses the value by symbol name.
        /// </summary>
        private void SafeAds(int port, string variableName, object value)
        {
            try
            {
                AdsManager.WriteAny(port, variableName, value);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// AC offset 3 (Place1) or 7 (Place2) is shared by horn and blue lamp;
        /// BlueLampOnAcOutActive decides which of the two it follows.
        /// </summary>
        private void AcOutHornOrBlue(MlgOperationArgumentBase argument)
        {
            if (argument is MlgOperationArgumentAutomationData)
            {
                // Stored before the checks below so that a later clear for this place, which may
                // come from a probe-detected argument without this flag, knows which mode the
                // shared output was in.
                _blueLampOnAcOut[((MlgOperationArgumentAutomationData)argument).Place] = ((MlgOperationArgumentAutomationData)argument).BlueLampOnAcOutActive;
            }
            // Switch on in blue mode when Blue is Off, or in horn mode when Horn is Off; Off means
            // output true, as for the lamps.
            if (argument is MlgOperationArgumentAutomationData &&
                    (((MlgOperationArgumentAutomationData)argument).BlueLampOnAcOutActive &&
                    ((MlgOperationArgumentAutomationData)argument).Blue == OnOffState.Off ||
                    !((MlgOperationArgumentAutomationData)argument).BlueLampOnAcOutActive && ((MlgOperationArgumentAutomationData)argument).Horn == OnOffState.Off))
            {

                if (((MlgOperationArgumentPlaceBase)argument).Place == Places.Place1)
                {
                    SafeAds((int)AdsPort.TCProcessImage, (long)IndexGroup.Output, 3, true);
                }
                else
                    if (((MlgOperationArgumentPlaceBase)argument).Place == Places.Place2)
                    {
                        SafeAds((int)AdsPort.TCProcessImage, (long)IndexGroup.Output, 7, true);
                    }
            }
            // Switch off when any of three groups holds: horn mode with Horn On; a place last seen
            // in blue mode reaching a general clear, with green-off not counted; or detection of a
            // probe other than Taptip, EconOCarb, Unknown or NoProbe. Example: Place1 in blue
            // mode, then a NoProbe detection with the red section false writes offset 3 false.
            if (argument is MlgOperationArgumentAutomationData
                && !((MlgOperationArgumentAutomationData)argument).BlueLampOnAcOutActive && ((MlgOperationArgumentAutomationData)argument).Horn == OnOffState.On
                || (argument is MlgOperationArgumentPlaceBase && _blueLampOnAcOut[((MlgOperationArgumentPlaceBase)argument).Place] == true && GeneralClearNeeded(argument, true))
                || argument is MlgOperationArgumentProbeDetected
                    && ((MlgOperationArgumentProbeDetected)argument).ProbeType != ProbeType.Taptip
                    && ((MlgOperationArgumentProbeDetected)argument).ProbeType != ProbeType.EconOCarb
                    && ((MlgOperationArgumentProbeDetected)argument).ProbeType != ProbeType.Unknown
                    && ((MlgOperationArgumentProbeDetected)argument).ProbeType != ProbeType.NoProbe)
            {
                if (((MlgOperationArgumentPlaceBase)argument).Place == Places.Place1)
                {
                    SafeAds((int)AdsPort.TCProcessImage, (long)IndexGroup.Output, 3, false);
                }
                else
                    if (((MlgOperationArgumentPlaceBase)argument).Place == Places.Place2)
                    {
                        SafeAds((int)AdsPort.TCProcessImage, (long)IndexGroup.Output, 7, false);
                    }
            }
            // On a clear with green-off not counted, or on the same probe detection, a new
            // automation argument goes to MlgClientManager with Blue On, every other lamp
            // UnChanged and the stored blue-mode flag of the place; its mode is None with only the
            // wireless display flag set.
            if (argument is MlgOperationArgumentPlaceBase && GeneralClearNeeded(argument, true) ||
                    argument is MlgOperationArgumentProbeDetected
                    && ((MlgOperationArgumentProbeDetected)argument).ProbeType != ProbeType.Taptip
                    && ((MlgOperationArgumentProbeDetected)argument).ProbeType != ProbeType.EconOCarb
                    && ((MlgOperationArgumentProbeDetected)argument).ProbeType != ProbeType.Unknown
                    && ((MlgOperationArgumentProbeDetected)argument).ProbeType != ProbeType.NoProbe)
            {

                MlgOperationArgumentAutomationData opArg = new MlgOperationArgumentAutomationData()
                {
                    Blue = OnOffState.On,
                    BlueLampOnAcOutActive = _blueLampOnAcOut[((MlgOperationArgumentPlaceBase)argument).Place],
                    Green = OnOffState.UnChanged,
                    Horn = OnOffState.UnChanged
                };

                opArg.Place = ((MlgOperationArgumentPlaceBase)argument).Place;
                opArg.Red = OnOffState.UnChanged;
                opArg.Yellow = OnOffState.UnChanged;
                opArg.Mode = AutomationDataMode.None.SetWirelessDisplay(true);

                MlgClientManager.Instance.Execute(opArg);
            }
        }

        #endregion

        #region GeneralFunctions

        /// <summary>
        /// Decides when a place returns to idle: true for a NoProbe detection while the red section
        /// is false, or for status-mode automation data with Red On while the stored probe char is
        /// the first letter of ProbeTypeChar.N's name. Green Off yields Mode.HasStatus unless
        /// noClearOnGreen is set, and every other argument gives false. Example: green Off in a
        /// status mode returns true, but AcOutHornOrBlue passes noClearOnGreen and gets false for
        /// it.
        /// </summary>
        private bool GeneralClearNeeded(MlgOperationArgumentBase argument, bool noClearOnGreen = false)
        {
            MlgOperationArgumentProbeDetected probeDetected = argument as MlgOperationArgumentProbeDetected;
            MlgOperationArgumentAutomationData automationData = argument as MlgOperationArgumentAutomationData;

            // StatusRedLamp stores true in the red section for a red Off command, so a probe
            // removal clears only when that section is false.
            if (probeDetected != null && probeDetected.ProbeType == ProbeType.NoProbe && !StatusWord.Instance.GetValue<bool>(probeDetected.Place, StatusWord.RedSection))
                return true;

            if (automationData != null && automationData.Red == OnOffState.On && automationData.Mode.HasStatus && StatusWord.Instance.GetValue<char>(automationData.Place, StatusWord.ProbeTypeCharSection) == System.Enum.GetName(typeof(ProbeTypeChar), ProbeTypeChar.N)[0])
                return true;

            // Checked last so the two earlier true cases still apply when noClearOnGreen is set.
            if (!noClearOnGreen && automationData != null && automationData.Green == OnOffState.Off)
                return automationData.Mode.HasStatus;

            return false;
        }

        #endregion

    }
}
