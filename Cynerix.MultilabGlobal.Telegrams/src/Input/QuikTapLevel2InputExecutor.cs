/*
 * Turns QuikTap level-2 telegram input into actions in the rest of the system. Separate setters
 * store the days, milliseconds and preset name. A later status call then acts on them, but only
 * for flags that change from clear to set since the previous status. A rising flag can raise the
 * measurement or calibration event, set the system clock from the stored offset, or send a
 * set-activation request for the stored preset through the client manager. Heat numbers are passed
 * straight to Place1, and probe-type changes raise their own event.
 */
using System;
using System.Diagnostics;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Telegrams.Input.TelegramData;

namespace Cynerix.MultilabGlobal.Telegrams.Input
{
    /// <summary>
    /// One shared instance holds the stored values and the last status, so callers must set days,
    /// milliseconds or preset before sending the status whose flag uses them.
    /// </summary>
    public class QuikTapLevel2InputExecutor
    {
        /// <summary>
        /// Day part of the clock offset from 1990-01-01. It keeps its last value, so a later sync
        /// reuses it unless it is updated first.
        /// </summary>
        private int _days;
        private uint _milliseconds;
        private string _preset;

        private static QuikTapLevel2InputExecutor _instance;
        /// <summary>
        /// Starts with no flags set, so any flag already set in the first status counts as rising.
        /// </summary>
        private QuikTapStatus _lastKnownStatus;

        public static QuikTapLevel2InputExecutor Instance
        {
            get
            {
                // The instance is created on first access and reused after that.
                if (_instance == null)
                {
                    _instance = new QuikTapLevel2InputExecutor();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Starts at N, so a first call that passes N raises no change event.
        /// </summary>
        private ProbeTypeChar _probeType = ProbeTypeChar.N;

        private QuikTapLevel2InputExecutor()
        {
        }

        public void UpdateDays(int days)
        {
            _days = days;
        }

        public void UpdateMilliseconds(uint milliseconds)
        {
            _milliseconds = milliseconds;
        }

        private void UpdateDateAndTime(int days, uint milliseconds)
        {
            // A zero day count leaves the clock unchanged, even when milliseconds is non-zero.
            if (days == 0) return;

            MlgLogger.Instance.WriteLogEntryAssync($"DateTimeSync: Updating system DateTime (Days={days}|Milliseconds={milliseconds}ms)", CategorySource.Level2, TraceEventType.Information, PriorityFilter.High);

            var baseDateTime = new System.DateTime(1990, 1, 1);

            // Example: days=2 and milliseconds=3600000 give 1990-01-03 01:00:00.
            Utils.SetSystemTime(baseDateTime.AddDays(days).AddMilliseconds(milliseconds));
        }

        public void UpdateHeatNumber(string heatNumber)
        {
            // A heat number that is empty or only whitespace is ignored and not logged.
            if (heatNumber.Trim() == string.Empty) return;

            HeatNumberServerManager.Instance.UpdateNextHeatNumber(Places.Place1, heatNumber);
            MlgLogger.Instance.WriteLogEntryAssync($"{Places.Place1}.HeatNumber changed to {heatNumber} over level2", CategorySource.Level2, TraceEventType.Information, PriorityFilter.Normal);
        }

        public void UpdatePreset(string preset)
        {
            _preset = preset;
        }

        public void UpdateQuikTapStatus(QuikTapStatus status)
        {
            // Builds a log string such as "SyncDateTime=1|RequestStart=0|…", with one 0/1 entry
            // for each of the eight flags.
            string VisualizeOutputFlags(QuikTapStatus quikTapStatus)
            {
                return $"{nameof(QuikTapStatus.SyncDateTime)}={Convert.ToByte(quikTapStatus.HasFlag(QuikTapStatus.SyncDateTime))}"
                     + $"|{nameof(QuikTapStatus.RequestStart)}={Convert.ToByte(quikTapStatus.HasFlag(QuikTapStatus.RequestStart))}"
                     + $"|{nameof(QuikTapStatus.RequestCheck)}={Convert.ToByte(quikTapStatus.HasFlag(QuikTapStatus.RequestCheck))}"
                     + $"|{nameof(QuikTapStatus.RequestCalibration)}={Convert.ToByte(quikTapStatus.HasFlag(QuikTapStatus.RequestCalibration))}"
                     + $"|{nameof(QuikTapStatus.ActivatePreset)}={Convert.ToByte(quikTapStatus.HasFlag(QuikTapStatus.ActivatePreset))}"
                     + $"|{nameof(QuikTapStatus.Spare5)}={Convert.ToByte(quikTapStatus.HasFlag(QuikTapStatus.Spare5))}"
                     + $"|{nameof(QuikTapStatus.Spare6)}={Convert.ToByte(quikTapStatus.HasFlag(QuikTapStatus.Spare6))}"
                     + $"|{nameof(QuikTapStatus.Spare7)}={Convert.ToByte(quikTapStatus.HasFlag(QuikTapStatus.Spare7))}";
            }

            MlgLogger.Instance.WriteLogEntryAssync($"QuikTapStatus.OldFlags ({VisualizeOutputFlags(_lastKnownStatus)})", CategorySource.Level2, TraceEventType.Information, PriorityFilter.Normal);
            MlgLogger.Instance.WriteLogEntryAssync($"QuikTapStatus.NewFlags ({VisualizeOutputFlags(status)})", CategorySource.Level2, TraceEventType.Information, PriorityFilter.Normal);

            // An action fires only on a rising edge. A flag that stays set across calls does
            // nothing until it is cleared and set again.
            if (!_lastKnownStatus.HasFlag(QuikTapStatus.RequestStart) && status.HasFlag(QuikTapStatus.RequestStart))
            {
                MlgLogger.Instance.WriteLogEntryAssync("QuikTapStatus.TriggerStartMeasurement", CategorySource.Level2, TraceEventType.Information, PriorityFilter.Normal);
                StartQuikTapMeasurement?.Invoke();
            }

            if (!_lastKnownStatus.HasFlag(QuikTapStatus.SyncDateTime) && status.HasFlag(QuikTapStatus.SyncDateTime))
            {
                MlgLogger.Instance.WriteLogEntryAssync("QuikTapStatus.TriggerSyncDateTime", CategorySource.Level2, TraceEventType.Information, PriorityFilter.Normal);
                // Uses whatever UpdateDays and UpdateMilliseconds stored last.
                UpdateDateAndTime(_days, _milliseconds);
            }

            if (!_lastKnownStatus.HasFlag(QuikTapStatus.RequestCalibration) && status.HasFlag(QuikTapStatus.RequestCalibration))
            {
                MlgLogger.Instance.WriteLogEntryAssync("QuikTapStatus.TriggerStartCalibration", CategorySource.Level2, TraceEventType.Information, PriorityFilter.Normal);
                StartQuikTapCalibration?.Invoke();
            }

            if (!_lastKnownStatus.HasFlag(QuikTapStatus.ActivatePreset) && status.HasFlag(QuikTapStatus.ActivatePreset))
            {
                // With no preset stored, the rising flag is still used up, because the status is
                // saved below, and no request is sent.
                if (!string.IsNullOrWhiteSpace(_preset))
                {
                    MlgLogger.Instance.WriteLogEntryAssync("level 2 request received to activate set " + _preset, CategorySource.Level2, TraceEventType.Information, PriorityFilter.Normal);
                    MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActivateSetRequest {PresetName = _preset});
                }
            }

            // Saved only after all the checks, so each check compares against the previous call's
            // flags.
            _lastKnownStatus = status;
        }

        public void UpdateProbeType(ProbeTypeChar probeTypeChar)
        {
            // The event fires only when the value actually changes.
            if (_probeType == probeTypeChar) return;

            MlgLogger.Instance.WriteLogEntryAssync($"QuikTapStatus.ProbeTypeChanged (old={_probeType} new={probeTypeChar})", CategorySource.Level2, TraceEventType.Information, PriorityFilter.Normal);

            _probeType = probeTypeChar;
            QuikTapProbeTypeChanged?.Invoke(probeTypeChar);
        }

        /// <summary>
        /// Handlers run synchronously on the thread that called UpdateQuikTapStatus.
        /// </summary>
        public event Action StartQuikTapMeasurement;
        public event Action<ProbeTypeChar> QuikTapProbeTypeChanged;
        public event Action StartQuikTapCalibration;
    }
}
