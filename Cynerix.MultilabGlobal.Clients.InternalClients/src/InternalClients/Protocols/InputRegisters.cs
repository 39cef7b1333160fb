/*
 * Turns raw register data read from a terminal into Level 2 input for MultiLab, using one of two
 * telegram layouts chosen by Initialize. Initialize builds the telegram and subscribes both change
 * handlers to its data collection. Each later buffer goes to HandleInputChanges, which passes it
 * to that collection. Each handler ignores events unless _inputType matches its layout. The plain
 * register path builds one ASCII-style telegram per changed item for Level2InputExecutor, while
 * the QuikTap path forwards each recognised field of a batch to QuikTapLevel2InputExecutor or
 * QuikTapDataStore.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.Utils;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Service.General;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Extensions;
using Cynerix.MultilabGlobal.Service.General.QuikTap;
using Cynerix.MultilabGlobal.Telegrams.Input;
using Cynerix.MultilabGlobal.Telegrams.Input.TelegramData;
using Place = Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Clients.InternalClients.Protocols
{
    /// <summary>
    /// Represents a input object for all input changes, inside of MultiLab. Only use for InternalClient side.
    /// </summary>
    class InputRegisters
    {
        #region Fields

        /// <summary>
        /// The telegram whose data collection parses incoming buffers; it stays null until
        /// Initialize runs, and HandleInputChanges does nothing while it is null.
        /// </summary>
        RegisterTelegram _registerInput;

        /// <summary>
        /// Selects which of the two subscribed handlers acts on change events; the other handler
        /// returns at once.
        /// </summary>
        TelegramInputType _inputType;
        #endregion

        #region Methods

        /// <summary>
        /// Initializes the input objects and sets the correct inputType
        /// </summary>
        /// <param name="inputType">The inputType for the correct type of telegram</param>
        /// <param name="byteOrder">The byteOrder which should be used for the telegram</param>
        public void Initialize(TelegramInputType inputType, ByteOrder byteOrder)
        {
            //If there was already a registerTelegram before, dispose this first!
            if (_registerInput != null)
            {
                // Both handlers are detached before Dispose so the old collection holds no
                // references back to this object after a re-initialize.
                _registerInput.DataCollection.DataItemValueChanged -= DataCollection_DataItemValueChanged_NormalRegisterTelegram;
                _registerInput.DataCollection.DataItemsValueChanged -= DataCollection_DataItemsValueChanged_QuikTapRegisterTelegram;
                _registerInput.Dispose();
            }

            _inputType = inputType;

            // Register and RegisterQuikTap are the only accepted types; any other value throws
            // after the previous telegram has already been disposed.
            switch (_inputType)
            {
                case TelegramInputType.Register:
                    {
                        //Create the normal register telegram
                        _registerInput = RegisterTelegramExtensions.CreateFixedRegisterInput(byteOrder, false);
                        break;
                    }
                case TelegramInputType.RegisterQuikTap:
                    {
                        //Create the quikTap register telegram, without any fields inside, as we don't know them at this time
                        _registerInput = RegisterTelegramExtensions.CreateQuikTapInputTelegram();
                        break;
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException("inputType", inputType, null);
                    }
            }

            //No matter of the type we need the dataCollection to handle our data
            _registerInput.DataCollection.DataItemValueChanged += DataCollection_DataItemValueChanged_NormalRegisterTelegram;
            // Both handlers are attached whatever the type, so the _inputType checks at the top of
            // each handler are what keep the two paths apart.
            _registerInput.DataCollection.DataItemsValueChanged += DataCollection_DataItemsValueChanged_QuikTapRegisterTelegram;
        }

        /// <summary>
        /// Handle the changes of the normal register telegram
        /// </summary>
        void DataCollection_DataItemValueChanged_NormalRegisterTelegram(object sender, DataItem item, int offset)
        {
            // A QuikTap telegram also raises this single-item event, and this check stops those
            // items from also being sent as plain register telegrams.
            if (_inputType != TelegramInputType.Register)
                return;

            // Items in any state other than Valid are dropped without logging.
            if (item.State != DataState.Valid)
                return;

            MlgLogger.Instance.WriteLogEntryAssync(string.Format("Level2 DataItem block changed: {0}={1}", item.Name, item.Value), CategorySource.Level2Thread, TraceEventType.Verbose, PriorityFilter.WirelessTerminal);

            // Each changed item is handled on its own, so one buffer that changes several items
            // produces several separate telegrams.
            ProcessRegisterTelegram(item);
        }

        /// <summary>
        /// Builds a telegram carrying a single field taken from one item, with the place chosen by
        /// the last character of the item name. The telegram is executed even when no field was
        /// set, for example when the string value is empty or the name is not recognised; it then
        /// carries only the Marker flag and the place.
        /// </summary>
        static void ProcessRegisterTelegram(DataItem item)
        {
            const string header = "HEN";
            const string protocolVerson = "02";
            var statusFormat = StatusFormat.Marker;

            var variableDataItems = new List<VariableDataItem>();
            var commonData = new AsciiTelegramInputData
            {
                Date = null,
                Header = header,
                HeatNumber = null,
                ProtocolVerson = protocolVerson,
                RequestedPlace = Place.Places.Undefined,
                SettingsPreset = null,
                StatusFormat = statusFormat,
                Time = null,

            };

            #region Place Processing

            // A name ending in '1' selects Place1 and one ending in '2' selects Place2; any other
            // ending leaves the place Undefined.
            if (item.Name.EndsWith("1"))
            {
                commonData.RequestedPlace = Place.Places.Place1;
            }
            else if (item.Name.EndsWith("2"))
            {
                commonData.RequestedPlace = Place.Places.Place2;
            }

            #endregion

            #region Data Processing

            if (item.Name.StartsWith("VAR"))
            {
                //Get the required data
                var id = item.Name.Substring(0, 4); //Cut off the counter value from the dataItem name, because the id itself is only 4 character big
                var value = item.GetValue<float>();

                variableDataItems.Add(new VariableDataItem(commonData.RequestedPlace, id, value));
            }
            else
            {
                // Trailing spaces and NUL padding are trimmed, so a value of only padding counts
                // as empty and sets no field.
                var value = item.GetValue<string>().TrimEnd(' ', '\0');

                if (!string.IsNullOrEmpty(value))
                {
                    // The last character, which is the place digit, is dropped and the rest is
                    // compared in lower case. For example, "HeatNumber2" becomes "heatnumber",
                    // which sets that field and adds its StatusFormat flag to Marker.
                    switch (item.Name.Substring(0, item.Name.Length - 1).ToLowerInvariant())
                    {
                        #region HeatNumber

                        case "heatnumber":
                        {
                            commonData.StatusFormat |= StatusFormat.Heatnumber;
                            commonData.HeatNumber = value;
                            break;
                        }

                        #endregion

                        #region Date

                        case "date":
                        {
                            commonData.StatusFormat |= StatusFormat.Date;
                            commonData.Date = value;
                            break;
                        }

                        #endregion

                        #region Time

                        case "time":
                        {
                            commonData.StatusFormat |= StatusFormat.Time;
                            commonData.Time = value;
                            break;
                        }

                        #endregion

                        #region Preset Name


                        case "presetname":
                        {
                            commonData.StatusFormat |= StatusFormat.SettingsPreset;
                            commonData.SettingsPreset = value;
                            break;
                        }

                        #endregion
                    }
                }
            }

            #endregion

            Level2InputExecutor.ExecuteRegisterTelegram(new RegisterTelegramInputData(commonData, variableDataItems.ToArray()));
        }

        #region Quick Tap

        /// <summary>
        /// Handles a whole batch of changed items at once. For each known field it takes the first
        /// Valid item whose name starts with that field's prefix, ignoring case. Fields with no
        /// matching item are left untouched.
        /// </summary>
        void DataCollection_DataItemsValueChanged_QuikTapRegisterTelegram(object sender, DataItem[] items)
        {
            if (_inputType != TelegramInputType.RegisterQuikTap)
                return;

            // Note: Only process data items with "Good" quality
            var goodItems = items.Where(i => i.State == DataState.Valid).ToArray();

            var dateItem = goodItems.FirstOrDefault(i => i.Name.StartsWith("date", StringComparison.InvariantCultureIgnoreCase));
            var timeItem = goodItems.FirstOrDefault(i => i.Name.StartsWith("time", StringComparison.InvariantCultureIgnoreCase));

            if (dateItem != null)
            {
                // The date arrives as a ushort day count and the time as a uint millisecond count,
                // each forwarded unchanged.
                var value = dateItem.GetValue<ushort>();
                SyncLogger.LogTraceCategory(CategorySource.Level2Thread, "Level2_QuikTapRegisterTelegram update '{0}' with value '{1}'", dateItem.Name, value);
                QuikTapLevel2InputExecutor.Instance.UpdateDays(value);
            }
            if (timeItem != null)
            {
                var value = timeItem.GetValue<uint>();
                SyncLogger.LogTraceCategory(CategorySource.Level2Thread, "Level2_QuikTapRegisterTelegram update '{0}' with value '{1}'", timeItem.Name, value);
                QuikTapLevel2InputExecutor.Instance.UpdateMilliseconds(value);
            }

            var heatYearItem = goodItems.FirstOrDefault(i => i.Name.StartsWith("heatnumber", StringComparison.InvariantCultureIgnoreCase));
            if (heatYearItem != null)
            {
                // Padding is trimmed as in the plain register path; an empty result is still
                // forwarded here, unlike in ProcessRegisterTelegram.
                var value = heatYearItem.GetValue<string>().TrimEnd(' ', '\0');
                SyncLogger.LogTraceCategory(CategorySource.Level2Thread, "Level2_QuikTapRegisterTelegram update '{0}' with value '{1}'", heatYearItem.Name, value);
                QuikTapLevel2InputExecutor.Instance.UpdateHeatNumber(value);
            }

            var probeTypeItem = goodItems.FirstOrDefault(i => i.Name.StartsWith("ProbeType", StringComparison.InvariantCultureIgnoreCase));
            if (probeTypeItem != null)
            {
                var value = probeTypeItem.GetValue<string>().TrimEnd(' ', '\0');
                var parsedValue = ParseProbeType(value);
                SyncLogger.LogTraceCategory(CategorySource.Level2Thread, "Level2_QuikTapRegisterTelegram update '{0}' with value '{1}' (parsed value={2})", probeTypeItem.Name, value, parsedValue);
                // The probe type is written both to the shared data store and to the executor,
                // whereas RowNumber, RowCounter and NumberOfDrops go only to the data store.
                QuikTapDataStore.Instance.ProbeType = parsedValue;
                QuikTapLevel2InputExecutor.Instance.UpdateProbeType(parsedValue);
            }

            var rowNumberItem = goodItems.FirstOrDefault(i => i.Name.StartsWith("RowNumber", StringComparison.InvariantCultureIgnoreCase));
            if (rowNumberItem != null)
            {
                var value = rowNumberItem.GetValue<byte>();
                SyncLogger.LogTraceCategory(CategorySource.Level2Thread, "Level2_QuikTapRegisterTelegram update '{0}' with value '{1}'", rowNumberItem.Name, value);
                QuikTapDataStore.Instance.RowNumber = value;
            }

            var rowCounterItem = goodItems.FirstOrDefault(i => i.Name.StartsWith("RowCounter", StringComparison.InvariantCultureIgnoreCase));
            if (rowCounterItem != null)
            {
                var value = rowCounterItem.GetValue<int>();
                SyncLogger.LogTraceCategory(CategorySource.Level2Thread, "Level2_QuikTapRegisterTelegram update '{0}' with value '{1}'", rowCounterItem.Name, value);
                QuikTapDataStore.Instance.RowCounter = value;
            }

            var numberOfDropsItem = goodItems.FirstOrDefault(i => i.Name.StartsWith("NumberOfDrops", StringComparison.InvariantCultureIgnoreCase));
            if (numberOfDropsItem != null)
            {
                var value = numberOfDropsItem.GetValue<short>();
                SyncLogger.LogTraceCategory(CategorySource.Level2Thread, "Level2_QuikTapRegisterTelegram update '{0}' with value '{1}'", numberOfDropsItem.Name, value);
                QuikTapDataStore.Instance.NumberOfDrops = value;
            }

            var presetNameItem = goodItems.FirstOrDefault(i => i.Name.StartsWith("Preset_Name", StringComparison.InvariantCultureIgnoreCase));
            if (presetNameItem != null)
            {
                var value = presetNameItem.GetValue<string>().TrimEnd(' ', '\0');
                SyncLogger.LogTraceCategory(CategorySource.Level2Thread, "Level2_QuikTapRegisterTelegram update '{0}' with value '{1}'", presetNameItem.Name, value);
                QuikTapLevel2InputExecutor.Instance.UpdatePreset(value);
            }

            var quikTapStateItem = goodItems.FirstOrDefault(i => i.Name.StartsWith("QuiK-Tap State", StringComparison.InvariantCultureIgnoreCase));
            if (quikTapStateItem != null)
            {
                // The raw byte is cast straight to QuikTapStatus, so a byte with no named member
                // still passes through as a numeric enum value.
                var value = (QuikTapStatus)quikTapStateItem.GetValue<byte>();
                SyncLogger.LogTraceCategory(CategorySource.Level2Thread, "Level2_QuikTapRegisterTelegram update '{0}' with value '{1}'", quikTapStateItem.Name, value);
                QuikTapLevel2InputExecutor.Instance.UpdateQuikTapStatus(value);
            }
        }

        /// <summary>
        /// Maps a one-character string to E, D or S by ordinal, case-sensitive comparison with the
        /// enum member names. For example, "E" gives E, while "e", "" or "ED" give N.
        /// </summary>
        private ProbeTypeChar ParseProbeType(string value)
        {
            if (value.Length != 1)
            {
                return ProbeTypeChar.N;
            }

            if (value == ProbeTypeChar.E.ToString())
            {
                return ProbeTypeChar.E;
            }

            if (value == ProbeTypeChar.D.ToString())
            {
                return ProbeTypeChar.D;
            }

            if (value == ProbeTypeChar.S.ToString())
            {
                return ProbeTypeChar.S;
            }

            return ProbeTypeChar.N;
        }

        #endregion

        /// <summary>
        /// Takes all our incoming DataItems from the read data and handle them with the dataCollection
        /// </summary>
        /// <param name="buffer">The register data of the terminal</param>
        public void HandleInputChanges(byte[] buffer)
        {
            // Buffers that arrive before Initialize are ignored.
            if (_registerInput == null)
                return;

            try
            {
                // The collection parses the buffer from offset 0 and raises the change events that
                // drive the two handlers above.
                _registerInput.DataCollection.Accept(buffer, 0);
            }
            catch (Exception exception)
            {
                // Parse or handler failures are logged without their inner exceptions and
                // swallowed, so a bad buffer never reaches the caller.
                SyncLogger.LogException(exception, "failure handling input", logInnerExceptions: false);
            }
        }


        #endregion
    }
}
