/*
 * Drives a BCD output interface for one channel (BCD1 or BCD2) by writing 28-bit words to PLC
 * output variables over ADS. ConfigPort stores the output settings, marks the client active and
 * clears multiplexer slots A to D. After that, ExecuteSend and MeasurementStatusChanged queue work
 * on the worker chosen by the channel; that work walks the configured mappings, and a mapping's
 * position in the list selects its mux. Each value is formatted to five digits and packed with
 * decimal-point and mux nibbles. It is then strobed as an unset, selected, unset sequence with
 * fixed and configured waits. StopAll deactivates the client and drops the settings on the same
 * worker.
 */
using System;
using System.Collections.Specialized;
using System.Threading;
using System.Collections.Generic;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General;
using String = System.String;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Telegrams.Data;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.General.Result;
using System.Globalization;
using Cynerix.MultilabGlobal.Service.General.State;
using System.Linq;
using System.Dynamic;
using Cynerix.MultilabGlobal.Ads;
using Cynerix.MultilabGlobal.Clients.Classes;

namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
    /// <summary>
    /// client for bcd communication
    /// </summary>
    public class MlgClientBcd : MlgClientLevel2SenderBase
    {
        #region members

        /// <summary>
        /// Picks both the worker queue and the pair of ADS output symbols, so BCD1 and BCD2
        /// instances never share either.
        /// </summary>
        CommunicationType _comType;
        /// <summary>
        /// Set only by ConfigPort and cleared by StopAll; sends and bus clears are queued only
        /// while it is true.
        /// </summary>
        bool _isActive = false;
        /// <summary>
        /// Mappings, pulse time and inverse-logic flag read by the queued work; null until
        /// ConfigPort accepts a matching argument.
        /// </summary>
        BcdOutputSettings _settings;
        /// <summary>
        /// Copy of the configuration's OnCheckMate flag, checked again in ExecuteSend before
        /// ShouldSend checks it on _config.
        /// </summary>
        bool _onCheckmate;
        MlgOperationArgumentOutputSettingsBcd _config;

        #endregion

        #region constructor
        /// <summary>
        /// The communication type is fixed here; ConfigPort ignores settings addressed to the other
        /// BCD channel.
        /// </summary>
        public MlgClientBcd(CommunicationType communicationType)
        {
            _comType = communicationType;
        }
        #endregion
        #region methods

        /// <summary>
        /// check if client should send data according to settings and telegramdata
        /// </summary>
        /// <param name="place"></param>
        /// <param name="settings"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        protected bool ShouldSend(Places place, MlgOperationArgumentOutputSettings settings, TelegramData data)
        {
            // Both values come from the telegram entry for this place, so the decision is per
            // place.
            var state = data[place].State;
            var isCheckmate = data[place].IsCheckmateMeasurement;

            // The state must match at least one enabled trigger. AfterEvaluation also fires on
            // calculationsDone. A checkmate measurement passes only when OnCheckMate is set; e.g.
            // AfterCalculation on, state calculationsDone, IsCheckmateMeasurement true and
            // OnCheckMate false gives false.
            return ((settings.AfterCalculation && state == StateEnum.calculationsDone) ||
                (settings.AfterEvaluation && (state == StateEnum.evaluationFound || state == StateEnum.calculationsDone)) ||
                (settings.OnStatusChange && state == StateEnum.statusAvailable)) &&
                (!isCheckmate || settings.OnCheckMate);
        }

        /// <summary>
        /// calls worker thread to execute data send
        /// </summary>
        /// <param name="place"></param>
        /// <param name="data"></param>
        /// <param name="requestedCommunicationType"></param>
        /// <param name="requestedTelegramString"></param>
        /// <param name="AdditionalData"></param>
        /// <returns></returns>
        protected override ActionResult ExecuteSend(Places place, TelegramData data, CommunicationType requestedCommunicationType, string requestedTelegramString = null, ExpandoObject AdditionalData = null)
        {
            // The gate is evaluated on the calling thread; the sending itself runs later on the
            // channel's worker, and the method returns Done without waiting for it.
            if (_isActive && (!data[place].IsCheckmateMeasurement || _onCheckmate) && ShouldSend(place, _config, data))
                (_comType == CommunicationType.BCD1 ? WorkerThreadCatalog.BCD1Worker : WorkerThreadCatalog.BCD2Worker).QueueUserWorkItem((arg) =>
                {
                    // The telegram data comes in through the work item's state argument, while
                    // place is captured from the enclosing call.
                    var dataFilled = arg as TelegramData;
                    int muxIndex = 0;
                    // List position decides the mux: index 0 is A, 1 is B, 2 is C, 3 is D, and
                    // GetMux returns A for any other index.
                    foreach (BcdOutputMapping port in _settings.Mappings)
                    {
                        if (!String.IsNullOrEmpty(port.DisplayName))
                        {
                            // Only mappings of this place are touched, so other places' muxes keep
                            // their last value.
                            if (port.Place == place)
                            {
                                MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(_comType, $"Processing mux {GetMux(muxIndex)}"));

                                // The variable is matched by display name within this place's
                                // variables; the first match is used.
                                var variable = (!String.IsNullOrEmpty(port.DisplayName)) ? dataFilled[place].Variables.Find(v => v.DisplayName == port.DisplayName) : null;
                                if (variable != null)
                                {
                                    MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(_comType, $"Sending variable {variable.DisplayName} on mux {GetMux(muxIndex)}"));
                                    SendData(variable, GetMux(muxIndex));
                                }
                                else
                                {
                                    // A mapped variable missing from the telegram clears its mux
                                    // slot instead of leaving an old value visible.
                                    MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(_comType, $"Clearing data for mux {GetMux(muxIndex)}"));
                                    ClearBus(GetMux(muxIndex));
                                }
                            }
                        }

                        // Incremented for every mapping, including skipped ones, so a mapping
                        // keeps its mux whatever the other entries contain.
                        muxIndex++;
                    }
                }, data);
            return ActionResult.Done;
        }

        /// <summary>
        /// clear bus after measurement is aborted or done
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public override ActionResult MeasurementStatusChanged(MlgOperationArgumentMeasurement arg)
        {
            // Only PostCalculationFinished clears outputs; other measurement states are ignored
            // and still return Done.
            if (_isActive && arg.State == MeasurementState.PostCalculationFinished)
            {
                (_comType == CommunicationType.BCD1 ? WorkerThreadCatalog.BCD1Worker : WorkerThreadCatalog.BCD2Worker).QueueUserWorkItem((p) =>
                {
                    int muxIndex = 0;
                    foreach (BcdOutputMapping port in _settings.Mappings)
                    {
                        // Clears just the slots mapped to the finished place, with the same
                        // position-to-mux rule as ExecuteSend.
                        if (!String.IsNullOrEmpty(port.DisplayName) && port.Place == (Places)p)
                        {
                            ClearBus(GetMux(muxIndex));
                        }
                        muxIndex++;
                    }
                }, arg.Place);
            }
            return ActionResult.Done;
        }

        /// <summary>
        /// Strobes zero digits into one mux slot: everything unset, a 100 ms wait, the mux nibble
        /// selected for the configured pulse time, then unset and 100 ms again. Each call blocks
        /// for about 200 ms plus the pulse time.
        /// </summary>
        private void ClearBus(BcdMux requiredMux)
        {
            ResetData(BcdMux.Unset);
            WaitFixedPeriod();
            ResetData(requiredMux);
            WaitPulseTime();
            ResetData(BcdMux.Unset);
            WaitFixedPeriod();
        }

        /// <summary>
        /// Same strobe as ClearBus but with the value's digits held on the data nibbles during all
        /// three writes, so only the mux nibble changes.
        /// </summary>
        private void SendData(ResultBase variableData, BcdMux requiredMux)
        {
            WriteData(variableData, BcdMux.Unset);
            WaitFixedPeriod();
            WriteData(variableData, requiredMux);
            WaitPulseTime();
            WriteData(variableData, BcdMux.Unset);
            WaitFixedPeriod();
        }


        /// <summary>
        /// stop default handling
        /// </summary>
        /// <returns></returns>
        public override ActionResult StopAll()
        {
            // Cleared first so that calls arriving after this point no longer queue sends or
            // clears.
            _isActive = false;
            // Released on the worker after the sends and clears queued before, which still use
            // them; settings configured again in the meantime are kept.
            (_comType == CommunicationType.BCD1 ? WorkerThreadCatalog.BCD1Worker : WorkerThreadCatalog.BCD2Worker).QueueUserWorkItem((arg) =>
            {
                // Checked again on the worker because ConfigPort may have reactivated the client
                // before this item runs.
                if (!_isActive)
                    _settings = null;
            });
            return ActionResult.Done;
        }

        /// <summary>
        /// config port to be used for outgoing communication
        /// </summary>
        /// <param name="conf"></param>
        /// <returns></returns>
        public override ActionResult ConfigPort(MlgOperationArgumentOutputSettings conf)
        {
            // Accepts only BCD settings for this instance's own channel; anything else, including
            // null, is ignored and still reports Done.
            if (conf != null && conf is MlgOperationArgumentOutputSettingsBcd && (conf as MlgOperationArgumentOutputSettingsBcd).CommunicationType == _comType)
            {
                _settings = (conf as MlgOperationArgumentOutputSettingsBcd).Settings;
                _onCheckmate = conf.OnCheckMate;
                _isActive = true;
                _config = conf as MlgOperationArgumentOutputSettingsBcd;
                // These four clears run on the calling thread, so ConfigPort blocks for four
                // strobe cycles before returning.
                ClearBus(BcdMux.A);
                ClearBus(BcdMux.B);
                ClearBus(BcdMux.C);
                ClearBus(BcdMux.D);
            }
            return ActionResult.Done;
        }

        /// <summary>
        /// wait for the user defined pulsetime
        /// </summary>
        private void WaitPulseTime()
        {
            // ValidPulseTime is in seconds and is truncated to whole milliseconds; e.g. 0.25 gives
            // a 250 ms sleep.
            Thread.Sleep((int)(_settings.ValidPulseTime * 1000));
        }

        /// <summary>
        /// wait for the system defined pulsetime
        /// </summary>
        private void WaitFixedPeriod()
        {
            // Settle time around each strobe, independent of the settings.
            Thread.Sleep(100);
        }

        /// <summary>
        /// convert index to mux status
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private BcdMux GetMux(int index)
        {
            // Maps a mapping index to a one-hot mux value; indexes outside 0 to 3 fall back to A.
            switch (index)
            {
                case 0: return BcdMux.A;
                case 1: return BcdMux.B;
                case 2: return BcdMux.C;
                case 3: return BcdMux.D;
                default: return BcdMux.A;
            }
        }

        /// <summary>
        /// reset data on bcd interface to standard values
        /// </summary>
        /// <param name="mux"></param>
        private void ResetData(BcdMux mux)
        {
            // The array built here has all digits zero and only the mux nibble set, so
            // ResetData(Unset) writes 28 zero bits.
            var boolArray = CalculateBcdErrorBoolArray(mux);
            WriteData(boolArray, mux);
        }

        /// <summary>
        /// write data on bcd interface based on bool array
        /// represents bcd bit words
        /// </summary>
        /// <param name="boolArray"></param>
        /// <param name="mux"></param>
        private void WriteData(bool[] boolArray, BcdMux mux)
        {
            // Inversion changes the caller's array in place and covers all 28 bits, mux and
            // decimal-point nibbles included.
            if (_settings.UseInverseLogic)
            {
                for (int i = 0; i < boolArray.Length; i++)
                {
                    boolArray[i] = !boolArray[i];
                }
            }
            string content = "";
            // first split the byte array between the two variables on the plc
            bool[] part1 = new bool[16];
            bool[] part2 = new bool[16];
            Array.ConstrainedCopy(boolArray, 0, part1, 0, 16);
            Array.ConstrainedCopy(boolArray, 16, part2, 0, 12);

            // now switch the order in every nibble
            for (int i = 0; i < 16; i += 4)
            {
                bool[] intermediate = new bool[4];
                Array.ConstrainedCopy(part1, i, intermediate, 0, 4);

                for (int j = 0; j < 4; j++)
                {
                    part1[j + i] = intermediate[3 - j];
                }
            }

            for (int i = 0; i < 12; i += 4)
            {
                bool[] intermediate = new bool[4];
                Array.ConstrainedCopy(part2, i, intermediate, 0, 4);

                for (int j = 0; j < 4; j++)
                {
                    part2[j + i] = intermediate[3 - j];
                }
            }

            // The logged text follows boolArray, i.e. after inversion but before the nibble
            // reversal applied to the copies.
            foreach (bool write in boolArray)
                content += (write) ? "1" : "0";

            AdsManager.WriteAny((int)AdsPort.TCProcessImage, (_comType == CommunicationType.BCD1 ? "Internal Automation.Outputs.BcdOut1_0" : "Internal Automation.Outputs.BcdOut2_0"), part1);
            AdsManager.WriteAny((int)AdsPort.TCProcessImage, (_comType == CommunicationType.BCD1 ? "Internal Automation.Outputs.BcdOut1_1" : "Internal Automation.Outputs.BcdOut2_1"), part2);
            MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(_comType, $"Writing value [{content}] on terminal"));
        }


        /// <summary>
        /// write data based on telegramvariable
        /// </summary>
        /// <param name="result"></param>
        /// <param name="mux"></param>
        private void WriteData(ResultBase result, BcdMux mux)
        {
            bool[] boolArray = null;
            // A value goes out only when it is valid and its integer part leaves room for the
            // requested decimals; otherwise the slot gets the zero-digit array.
            if (result.State == ResultState.Valid && CalculateMaxPossiblePrecision(result.Value) >= result.NumberOfDecimals)
            {
                boolArray = CalculateBcdBoolArray(result.Value, mux, result.NumberOfDecimals);
            }
            else
            {
                boolArray = CalculateBcdErrorBoolArray(mux);
            }
            WriteData(boolArray, mux);
        }


        /// <summary>
        /// create bool array to represent error on interface
        /// </summary>
        /// <param name="mux"></param>
        /// <returns></returns>
        private bool[] CalculateBcdErrorBoolArray(BcdMux mux)
        {
            // Uses the same bit order as CalculateBcdBoolArray: index 0 is bit 27, so indexes 16
            // to 19 are the MX nibble.
            bool[] result = new bool[28];

            string bitString = string.Empty;
            switch (mux)
            {
                case BcdMux.A:
                    // The single 1 sits at index 19, the lowest MX bit, i.e. mux value 1 (A); B, C
                    // and D shift it left to give 2, 4 and 8.
                    bitString = "0000000000000000000100000000";
                    break;
                case BcdMux.B:
                    bitString = "0000000000000000001000000000";
                    break;
                case BcdMux.C:
                    bitString = "0000000000000000010000000000";
                    break;
                case BcdMux.D:
                    bitString = "0000000000000000100000000000";
                    break;
                default:
                    // Unset, or any other value, gives all zeros, which is what the unset phases
                    // of a strobe write.
                    bitString = "0000000000000000000000000000";
                    break;
            }

            int i = 0;
            foreach (char c in bitString)
            {
                result[i] = Convert.ToBoolean(int.Parse(c.ToString()));
                i++;
            }

            return result;
        }

        /// <summary>
        /// calculate bcd bool array based on value an index with exponent
        /// </summary>
        /// <param name="value"></param>
        /// <param name="mux"></param>
        /// <param name="requestedPrecision"></param>
        /// <returns></returns>
        public bool[] CalculateBcdBoolArray(double value, BcdMux mux, int requestedPrecision)
        {
            bool[] result = new bool[28];

            BitVector32 array = CalculateBCDArray(value, requestedPrecision);
            // Overwrites the mux nibble with the enum value; Unset writes 0 there, so the digits
            // stay on the bus without a selected slot.
            array[MX] = (int)mux;
            // Binary text is most significant bit first and padded to 28 characters, so index 0 is
            // the top bit of digit D and index 27 the lowest bit of E.
            string bitString = Convert.ToString(array.Data, 2).PadLeft(28, '0');
            int i = 0;
            foreach (char c in bitString)
            {
                result[i] = Convert.ToBoolean(int.Parse(c.ToString()));
                i++;
            }

            return result;
        }

        private int CalculateMaxPossiblePrecision(double value)
        {
            // Counts the characters of the truncated integer part, a minus sign included, with at
            // least two assumed; e.g. 123.4 gives 3 and so 2 decimals, while 7.5 gives 2 and so at
            // most 3.
            int valueLength = ((int)(value)).ToString().Length;
            if (valueLength < 2)
                valueLength = 2;

            return 5 - valueLength;
        }

        public string GetFormattedString(double value, int requestedPrecision)
        {
            if (CalculateMaxPossiblePrecision(value) < requestedPrecision)
                return "00000";

            // Overwritten below; the format is rebuilt from the precision.
            string format = "{00:0}";
            string determinator = "";
            string leadingZeros = "";

            //calculate length before deternimator and determine leading zeros number
            for (int i = 0; i < (5 - requestedPrecision); i++)
                leadingZeros += "0";

            if (requestedPrecision > 0)
                determinator = ".";

            // create decimal format with amount of digits after discriminator
            for (int i = 0; i < requestedPrecision; i++)
                determinator += "0";

            format = "{0:" + leadingZeros + determinator + "}";

            // rounding at the requested precision can carry into a sixth digit (9999.96 -> 10000.0 at one decimal),
            // which the five bcd digits can't hold either, nor a minus sign (it would be taken for a decimal point)
            string formattedString = String.Format(new CultureInfo("en-US"), format, value);
            return formattedString.Count(Char.IsDigit) > 5 || formattedString.Contains("-") ? "00000" : formattedString;
        }

        /// <summary>
        /// Packs the formatted string from right to left: the last digit goes to A, then B, C, D,
        /// and the fifth, leftmost digit to E.
        /// </summary>
        private BitVector32 CalculateBCDArray(double value, int requestedPrecision)
        {
            BitVector32 vector = new BitVector32();

            var formattedString = GetFormattedString(value, requestedPrecision);

            int count = 0;
            // The string is reversed before the loop, so count is the number of digits already
            // placed to the right of the current character.
            foreach (char c in formattedString.Reverse())
            {
                int bcdValue = -1;
                if (int.TryParse(c.ToString(), out bcdValue))
                {
                    vector[_numericSections[count]] = bcdValue;
                    count++;
                }
                else
                {
                    // A non-digit sets one DP bit from the number of decimals before it: 1 decimal
                    // gives 1, 2 give 2, 3 give 4. E.g. 12.5 at precision 1 becomes 0012.5, so
                    // A=5, DP=1, B=2, C=1, D=0, E=0. With precision 0 there is no period and DP
                    // stays 0.
                    vector[DP] += (count - 1 == 0 ? 1 :
                                  count - 1 == 1 ? 2 :
                                  count - 1 == 2 ? 4 : 8);
                }
            }
            return vector;
        }

        #endregion

        #region Bit Format BCD

        /// <summary>
        /// One-hot values so each mux occupies one line of the four-bit MX nibble.
        /// </summary>
        public enum BcdMux
        {
            Unset = 0,
            A = 1,
            B = 2,
            C = 4,
            D = 8
        }

        /// <summary>
        /// Seven consecutive four-bit sections from bit 0 upward: E 0 to 3, DP 4 to 7, MX 8 to 11,
        /// then digits A to D in bits 12 to 27, 28 bits in total.
        /// </summary>
        static BitVector32.Section E = BitVector32.CreateSection(0x00F);
        static BitVector32.Section DP = BitVector32.CreateSection(0x00F, E);
        static BitVector32.Section MX = BitVector32.CreateSection(0x00F, DP);
        static BitVector32.Section A = BitVector32.CreateSection(0x00F, MX);
        static BitVector32.Section B = BitVector32.CreateSection(0x00F, A);
        static BitVector32.Section C = BitVector32.CreateSection(0x00F, B);
        static BitVector32.Section D = BitVector32.CreateSection(0x00F, C);
        /// <summary>
        /// Maps the digit position, counted from the right, to its section; only keys 0 to 4 exist,
        /// matching the five formatted digits.
        /// </summary>
        static Dictionary<int, BitVector32.Section> _numericSections = new Dictionary<int, BitVector32.Section>()
        {
            { 4, E },
            { 3, D },
            { 2, C },
            { 1, B },
            { 0, A }
        };

        #endregion
    }
}
