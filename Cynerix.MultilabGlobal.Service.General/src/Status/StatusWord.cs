/*
 * Packs status flags for two measuring places into two 32-bit vectors and hands them out as byte
 * arrays. Sixteen one-bit sections fill bits 0 to 15, from Red through HornActive. An 8-bit probe
 * type character follows at bits 16 to 23, and an 8-bit place number at bits 24 to 31. SetValue
 * reports whether a field actually changed, and StatusWordChanged combines a place's word with
 * bytes from several other singletons into a single change argument.
 */
#pragma warning disable 1591

namespace Cynerix.MultilabGlobal.Service.General.Status
{
    using Cynerix.MultilabGlobal.Service.General.Argument;
    using Cynerix.MultilabGlobal.Service.General.Enums;
    using Cynerix.MultilabGlobal.Service.General.Place;
    using Cynerix.MultilabGlobal.Service.General.Utils;
    using System;
    using System.Collections.Specialized;

    public class StatusWord
    {
        /// <summary>
        /// Each section is created after the one passed as its second argument. Inserting or
        /// reordering a section therefore shifts the bit positions of every later section in the
        /// returned bytes.
        /// </summary>
        public static readonly BitVector32.Section RedSection =
            BitVector32.CreateSection(1);

        public static readonly BitVector32.Section YellowSection =
            BitVector32.CreateSection(1, RedSection);

        public static readonly BitVector32.Section GreenSection =
            BitVector32.CreateSection(1, YellowSection);

        public static readonly BitVector32.Section ErrorSection =
            BitVector32.CreateSection(1, GreenSection);

        public static readonly BitVector32.Section CarbonMeasSection =
            BitVector32.CreateSection(1, ErrorSection);

        public static readonly BitVector32.Section BathLevelSection =
            BitVector32.CreateSection(1, CarbonMeasSection);

        public static readonly BitVector32.Section EmfMeasSection =
            BitVector32.CreateSection(1, BathLevelSection);

        public static readonly BitVector32.Section DataCompleteSection =
            BitVector32.CreateSection(1, EmfMeasSection);

        public static readonly BitVector32.Section QubeOnlineSection =
            BitVector32.CreateSection(1, DataCompleteSection);

        public static readonly BitVector32.Section LinesOpenSection =
            BitVector32.CreateSection(1, QubeOnlineSection);

        public static readonly BitVector32.Section EndMeasViewerSection =
            BitVector32.CreateSection(1, LinesOpenSection);

        public static readonly BitVector32.Section DDLSection =
            BitVector32.CreateSection(1, EndMeasViewerSection);

        public static readonly BitVector32.Section CeloxSlagSection =
            BitVector32.CreateSection(1, DDLSection);

        public static readonly BitVector32.Section LnsWarningSection =
           BitVector32.CreateSection(1, CeloxSlagSection);

        public static readonly BitVector32.Section BlinkActiveSection =
            BitVector32.CreateSection(1, LnsWarningSection);

        public static readonly BitVector32.Section HornActiveSection =
            BitVector32.CreateSection(1, BlinkActiveSection);

        /// <summary>
        /// Mask 0xFF gives eight bits, enough for one character code up to 255.
        /// </summary>
        public static readonly BitVector32.Section ProbeTypeCharSection =
            BitVector32.CreateSection(0xFF, HornActiveSection);

        public static readonly BitVector32.Section MeasPlaceByteSection =
            BitVector32.CreateSection(0xFF, ProbeTypeCharSection);

        /// <summary>
        /// Both vectors start at zero, and the constructor then writes the place number and the
        /// probe type character.
        /// </summary>
        SafeBitVector32 Place1Vector = new SafeBitVector32(0);
        SafeBitVector32 Place2Vector = new SafeBitVector32(0);

        public static StatusWord Instance
        {
            get
            {
                return Nested.Configurator;
            }
        }

        public byte[] Place1StatusWord
        {
            get 
            { 
                // A new four-byte array is built on each call, in BitConverter's machine byte
                // order. For place number 1 and 'N' (0x4E), Data is 0x014E0000, which on a
                // little-endian machine gives bytes 00 00 4E 01.
                return BitConverter.GetBytes(this.Place1Vector.Data);
            }
        }

        public byte[] Place2StatusWord
        {
            get
            {
                return BitConverter.GetBytes(this.Place2Vector.Data);
            }
        }

        /// <summary>
        /// Gives a snapshot of the current bytes for one place. For a place other than Place1 or
        /// Place2, only Place is set and all other fields keep their defaults.
        /// </summary>
        public static MlgOperationArgumentStatusWordChanged StatusWordChanged(Places place)
        {
            MlgOperationArgumentStatusWordChanged result = new MlgOperationArgumentStatusWordChanged();
            result.Place = place;

            switch (place)
            {
                case Places.Place1:
                    {
                        result.StatusWord = Instance.Place1StatusWord;
                        result.ErrorByte = ErrorByte.Instance.Place1ErrorByte;
                        result.EvaluationByteChannel0 = EvaluationByte.Instance.Place1Channel0EvaluationByte;
                        result.EvaluationByteChannel1 = EvaluationByte.Instance.Place1Channel1EvaluationByte;
                        result.BathLevelEmfStatus = BathLevelEmfInfoByte.Instance.GetPlaceByte(Places.Place1);
                        result.QuikTapStatus = QuikTapStatusByte.Instance.GetPlaceByte(Places.Place1);
                    } break;

                case Places.Place2:
                    {
                        result.StatusWord = Instance.Place2StatusWord;
                        result.ErrorByte = ErrorByte.Instance.Place2ErrorByte;
                        result.EvaluationByteChannel0 = EvaluationByte.Instance.Place2Channel0EvaluationByte;
                        result.EvaluationByteChannel1 = EvaluationByte.Instance.Place2Channel1EvaluationByte;
                        result.BathLevelEmfStatus = BathLevelEmfInfoByte.Instance.GetPlaceByte(Places.Place2);
                        result.QuikTapStatus = QuikTapStatusByte.Instance.GetPlaceByte(Places.Place2);
                    } break;
            }

            return result;
        }

        /// <summary>
        /// Places the place numbers 1 and 2 in the top byte and the code of 'N' in the probe type
        /// byte of each vector.
        /// </summary>
        public StatusWord()
        {
            this.SetValue(Places.Place1, MeasPlaceByteSection, 1);
            this.SetValue(Places.Place1, ProbeTypeCharSection, ProbeTypeChar.N.ToString().ToCharArray()[0]);
            this.SetValue(Places.Place2, MeasPlaceByteSection, 2);
            this.SetValue(Places.Place2, ProbeTypeCharSection, ProbeTypeChar.N.ToString().ToCharArray()[0]);
        }

        /// <summary>
        /// The section value is converted as follows: to int directly, to bool as non-zero gives
        /// true, and to char as a character code. Any other T, or a place other than Place1 or
        /// Place2, returns default(T).
        /// </summary>
        public T GetValue<T>(Places place, BitVector32.Section section)
        {
            T converted = default(T);

            dynamic value = null;

            switch (place)
            {
                case Places.Place1:
                    {
                        value = this.Place1Vector[section];
                        break;
                    }
                case Places.Place2:
                    {
                        value = this.Place2Vector[section];
                        break;
                    }

            }

            if (value != null)
            {
                if (typeof(T) == typeof(int))
                {
                    converted = value;
                }
                else if (typeof(T) == typeof(bool))
                {
                    converted = (T)(object)Convert.ToBoolean(value);
                }
                else if (typeof(T) == typeof(char))
                {
                    converted = (T)(object)Convert.ToChar(value);
                }
            }

            return converted;
        }

        /// <summary>
        /// Writes only when the stored value differs and returns true in that case. Any place other
        /// than Place1 falls through to the Place2 vector, whereas GetValue returns a default for
        /// such places.
        /// </summary>
        public bool SetValue(Places place, BitVector32.Section section, int value)
        {
            switch(place)
            {
                case Places.Place1:
                    {
                        if (this.Place1Vector[section] != value)
                        {
                            this.Place1Vector[section] = value;
                            return true;
                        }
                        break;
                    }

                default:
                    {
                        if (this.Place2Vector[section] != value)
                        {
                            this.Place2Vector[section] = value;
                            return true;
                        }
                        break;
                    }
            }

            return false;
        }

        public bool SetValue(Places place, BitVector32.Section section, bool value)
        {
            // true is stored as 1 and false as 0.
            return this.SetValue(place, section, Convert.ToInt32(value));
        }

        public bool SetValue(Places place, BitVector32.Section section, char value)
        {
            // Stores the character's UTF-16 code, so 'N' is stored as 78.
            return this.SetValue(place, section, (int)value);
        }

        /// <summary>
        /// Holder class for the lazily created single instance, which is built on first access to
        /// Instance.
        /// </summary>
        private class Nested
        {
            internal static readonly StatusWord Configurator = new StatusWord();
        }
    }
}
#pragma warning restore 1591
