/*
 * Applies parsed level-2 input telegrams to the running system. Both public entry points take the
 * same lock and pass the ASCII part to the nested executor. That executor updates the next heat
 * number for one place, sets the system date and time, and requests a settings preset activation,
 * each only when its StatusFormat flag is set. Register telegrams also store each variable value
 * per place, after the ASCII part has succeeded. Any exception is wrapped once in an
 * ApplicationException that keeps the original as its inner exception.
 */
using Cynerix.MultilabGlobal.Service.General;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.DigitalInputVariables;
using Cynerix.MultilabGlobal.Service.General.HeatNumber;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Telegrams.Input.TelegramData;
using System;
using System.Diagnostics;
using MlgClientManager = Cynerix.MultilabGlobal.Clients.Classes.MlgClientManager;
using Place = Cynerix.MultilabGlobal.Service.General.Place;
using HeatNumberServerManager = Cynerix.MultilabGlobal.Clients.Classes.HeatNumberServerManager;
using Utils = Cynerix.MultilabGlobal.Service.General.Utils.Utils;

namespace Cynerix.MultilabGlobal.Telegrams.Input
{
    public static class Level2InputExecutor
    {
        /// <summary>
        /// One lock serialises all telegram execution, so heat number, clock and preset updates
        /// from two telegrams never interleave.
        /// </summary>
        private static readonly object ExecutionLock = new object();

        /// <summary>
        /// A second caller blocks on the lock until the first telegram's steps return, including
        /// the logging calls and the preset request made while the lock is held.
        /// </summary>
        public static void ExecuteAsciiInputTelegram(AsciiTelegramInputData inputTelegramData)
        {
            lock (ExecutionLock)
            {
                try
                {
                    Level2AsciiInputExecutor.Execute(inputTelegramData);
                }
                catch (Exception exc)
                {
                    // The message repeats the inner message, so the text from the parser-style
                    // wrapping stays readable. The lock is released as the exception leaves the
                    // lock block.
                    throw new ApplicationException("failure processing input telegram: " + exc.Message, exc);
                }
            }
        }

        public static void ExecuteRegisterTelegram(RegisterTelegramInputData registerTelegramData)
        {
            lock (ExecutionLock)
            {
                try
                {
                    // The ASCII part runs first; if it throws, none of the register values are
                    // stored.
                    Level2AsciiInputExecutor.Execute(registerTelegramData.AsciiTelegramInputData);

                    // Values are stored in array order. If StoreValue throws part way, the ASCII
                    // updates and any earlier values stay applied. A null array throws here and is
                    // wrapped like any other failure.
                    foreach (var variableDataItem in registerTelegramData.VariableDataItems)
                    {
                        RegisterInputVariables.Instance.StoreValue(variableDataItem.Place, variableDataItem.Name,
                            variableDataItem.Value);
                    }
                }
                catch (Exception exc)
                {
                    throw new ApplicationException("failure processing input telegram: " + exc.Message, exc);
                }
            }
        }

        private static class Level2AsciiInputExecutor
        {
            internal static void Execute(AsciiTelegramInputData data)
            {
                // Each step checks its own StatusFormat flag, so one telegram can request any mix
                // of the three updates.
                ExecuteUpdateHeatnumber(data);
                // Runs after the heat number step, so an exception there also skips the clock and
                // preset updates.
                ExecuteUpdateDateAndTime(data);
                ExecuteUpdatePreset(data);
            }

            private static void ExecuteUpdateHeatnumber(AsciiTelegramInputData data)
            {
                if (!data.StatusFormat.HasFlag(StatusFormat.Heatnumber))
                {
                    return;
                }
                // Place All is never applied to the heat number: a request for all places or an
                // unknown place char is dropped without a log entry.
                if (data.RequestedPlace != Place.Places.All)
                {
                    // The heat number arrives with trailing blanks and NULs already removed by the
                    // parser. It is not checked for emptiness here.
                    HeatNumberServerManager.Instance.UpdateNextHeatNumber(data.RequestedPlace, data.HeatNumber);

                    MlgLogger.Instance.WriteLogEntryAssync(
                        "heat number for " + data.RequestedPlace.ToString() + " changed to " +
                        data.HeatNumber + " over level2",
                        CategorySource.Executer,
                        TraceEventType.Information,
                        PriorityFilter.ImportantInformation);
                }
            }

            private static void ExecuteUpdateDateAndTime(AsciiTelegramInputData data)
            {
                if (!data.StatusFormat.HasFlag(StatusFormat.Date) &&
                    !data.StatusFormat.HasFlag(StatusFormat.Time))
                {
                    return;
                }

                // These flags record which parts were requested and choose which strings reach
                // SetSystemTime.
                bool setDate = false;
                bool setTime = false;
                // Validity covers only the requested parts: a bad date rejects the whole update
                // even when the time is valid, and the reverse holds too.
                bool isValid = true;

                if (data.StatusFormat.HasFlag(StatusFormat.Date))
                {
                    setDate = true;
                    isValid = Level2AsciiDateValidator.IsValidDate(data.Date);
                }

                if (data.StatusFormat.HasFlag(StatusFormat.Time))
                {
                    setTime = true;
                    // Because of the &&, the time regex is never evaluated once the date has
                    // failed. Example: with both flags set and an invalid date, isValid stays
                    // false, nothing is set, and only the warning is logged.
                    isValid = isValid && Level2AsciiDateValidator.IsValidTime(data.Time);
                }

                // SetSystemTime is called once with both parts, and only requested parts carry
                // telegram text.
                if (isValid)
                {
                    // always setSystemTime for easier maintainance
                    Utils.SetSystemTime(setDate ? data.Date : string.Empty,
                        setTime ? data.Time : string.Empty);

                    MlgLogger.Instance.WriteLogEntryAssync(
                        "System datetime changed over level2",
                        CategorySource.Executer,
                        TraceEventType.Information,
                        PriorityFilter.ImportantInformation);
                }
                else
                {
                    // A rejected update is logged as a warning and not thrown, so the preset step
                    // after it still runs.
                    MlgLogger.Instance.WriteLogEntryAssync(
                        "System datetime ignored over level2 (bad format)",
                        CategorySource.Executer,
                        TraceEventType.Warning,
                        PriorityFilter.ImportantInformation);
                }
            }

            private static void ExecuteUpdatePreset(AsciiTelegramInputData data)
            {
                // telegram with a version id other than "01" is a long format telegram including settings index
                if (!"01".Equals(data.ProtocolVerson) && data.StatusFormat.HasFlag(StatusFormat.SettingsPreset))
                {
                    // The request is logged before it is sent, so it appears in the log even if
                    // Execute throws.
                    MlgLogger.Instance.WriteLogEntryAssync(
                        "level 2 request received to activate set " + data.SettingsPreset,
                        CategorySource.Executer,
                        TraceEventType.Information,
                        PriorityFilter.ImportantInformation);

                    // The preset name is passed as parsed, with trailing blanks and NULs trimmed.
                    // An empty name is not filtered here.
                    var arg = new MlgOperationArgumentLevel2ActivateSetRequest()
                    {
                        PresetName = data.SettingsPreset
                    };

                    // This call runs while ExecutionLock is held, so no other telegram is executed
                    // until it returns.
                    MlgClientManager.Instance.Execute(arg);
                }
            }
        }
    }
}
