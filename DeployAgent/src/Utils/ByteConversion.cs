using Cynerix.iM2.Level2.Utils;
using Cynerix.MultilabGlobal.CustomCollections;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace DeployAgent.Utils
{
    /// <summary>
    /// Tools used to convert a value to and from its byte representation
    /// </summary>
    public static class ByteConversion
    {
        #region Attributes

        /// <summary>
        /// system byte order, used to interpret numbers stored in RAM as a byte stream
        /// </summary>
        private static ByteOrder s_systemByteOrder = BitConverter.IsLittleEndian ? ByteOrder.LittleEndian : ByteOrder.BigEndian;

        /// <summary>
        /// default byte order used for conversion to and from bytes
        /// </summary>
        private static ByteOrder s_defaultByteOrder = s_systemByteOrder;

        /// <summary>
        /// Represents a null character inside a String
        /// </summary>
        public static readonly Char NULL_CHAR = (Char)0;

        /// <summary>
        /// dictionary that defines the size in bytes of the different supported types
        /// </summary>
        private static readonly SerializableDictionary<TypeCode, int> TypeCodeMap = new SerializableDictionary<TypeCode, int>
        {
            { TypeCode.Boolean, 1 },
            { TypeCode.Byte, 1 },
            { TypeCode.Char, 2 },
            { TypeCode.Decimal, 16 },
            { TypeCode.Double, 8 },
            { TypeCode.Int16, 2 },
            { TypeCode.Int32, 4 },
            { TypeCode.Int64, 8 },
            { TypeCode.SByte, 1 },
            { TypeCode.Single, 4 },
            { TypeCode.UInt16, 2 },
            { TypeCode.UInt32, 4 },
            { TypeCode.UInt64, 8 }
        };

        #endregion Attributes

        #region Properties

        /// <summary>
        /// Gets the system byte order
        /// </summary>
        [DebuggerHidden]
        public static ByteOrder SystemByteOrder
        {
            get { return s_systemByteOrder; }
        }

        /// <summary>
        /// Gets or sets the default byte order
        /// </summary>
        [DebuggerHidden]
        public static ByteOrder DefaultByteOrder
        {
            get { return s_defaultByteOrder; }
            set { s_defaultByteOrder = value; }
        }

        #endregion Properties

        #region Array Functions

        /// <summary>
        /// Reverses the order of the elements
        /// </summary>
        /// <param name="value">src array reference</param>
        public static void Reverse(ref Byte[] value)
        {
            // Reverses in place, so the caller's array is changed and the ref is never reassigned.
            // Array.Reverse throws ArgumentNullException for a null array.
            Array.Reverse(value);
        }

        /// <summary>
        /// Reverses the order of the elements
        /// </summary>
        /// <param name="value">src array</param>
        public static Byte[] Reverse(Byte[] value)
        {
            // A null array gives null here instead of throwing.
            if (value == null)
            {
                return null;
            }
            // Reverses a copy, so the source array is left unchanged.
            Byte[] tmp = new Byte[value.Length];
            value.CopyTo(tmp, 0);
            Array.Reverse(tmp);
            return tmp;
        }

        /// <summary>
        /// Converts a src byte array presumed to represent a single numeric value in a given order to the
        /// default byte order set by this class
        /// </summary>
        /// <param name="value">src array reference</param>
        /// <param name="order">order of value</param>
        public static void ToDefaultByteOrder(ref Byte[] value, ByteOrder order)
        {
            // Reverses the caller's array in place when order differs from DefaultByteOrder, and
            // ignores null. The array must hold one value only, because reversing an array of
            // several values also reverses their order.
            if (value != null && DefaultByteOrder != order)
            {
                Array.Reverse(value);
            }
        }

        /// <summary>
        /// Converts a src byte array presumed to represent a single numeric value in a given order to the
        /// default byte order set by this class
        /// </summary>
        /// <param name="value">src array</param>
        /// <param name="order">order of value</param>
        public static Byte[] ToDefaultByteOrder(Byte[] value, ByteOrder order)
        {
            // Returns the same instance when no reversal is needed and a reversed copy otherwise,
            // so callers must not assume they get a copy.
            if (value != null && DefaultByteOrder != order)
            {
                return Reverse(value);
            }
            return value;
        }

        /// <summary>
        /// Creates a new array from the src array using a starting offset and size
        /// </summary>
        /// <param name="value">src array</param>
        /// <param name="startIndex">start index</param>
        /// <param name="size">new array size</param>
        public static Byte[] SubSet(Byte[] value, Int32 startIndex, Int32 size)
        {
            if (value != null)
            {
                // The start is pinned to [0, Length-1] and the size to [0, bytes left], so the
                // result can be shorter than requested. With Length 4: start 3 and size 4 give 1
                // byte, start 10 is treated as 3, and a negative size gives an empty array.
                startIndex = Math.Min(Math.Max(0, startIndex), value.Length - 1);
                size = Math.Min(Math.Max(0, size), value.Length - startIndex);
                Byte[] tmp = new Byte[size];
                // A zero size skips the copy and returns an empty array. The result is always a
                // fresh array that shares no storage with value.
                if (size > 0)
                {
                    Array.Copy(value, startIndex, tmp, 0, size);
                }
                return tmp;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Creates a string of variable length hexadecimal digits from the src array using a starting offset and size
        /// </summary>
        /// <param name="data">src array</param>
        /// <param name="offset">start index</param>
        /// <param name="length">new array length</param>
        public static String ToHexString(Byte[] data, Int32 offset, Int32 length)
        {
            // The output always starts with "0x", even when no byte is printed.
            Int32 cnt = 0;
            StringBuilder builder = new StringBuilder();
            builder.Append("0x");

            if (data != null)
            {
                // The offset is pinned to the last valid index and the length to the bytes
                // remaining. With 5 bytes, offset 10 and length 3 print only byte 4.
                offset = Math.Min(Math.Max(0, offset), data.Length - 1);
                length = Math.Min(Math.Max(0, length), data.Length - offset);
                Int32 i = 0, min = offset, max = offset + length;
                foreach (Byte b in data)
                {
                    // i is post-incremented, so the left test sees the zero-based index and the
                    // right test sees index + 1. Only indices min to max - 1 are printed: 5 bytes,
                    // offset 1 and length 2 print bytes 1 and 2.
                    if (i++ >= min && i <= max)
                    {
                        cnt++;
                        // Each byte gives two lowercase hex digits with no separator, so bytes
                        // 0x0A and 0xFF print as "0x0aff".
                        builder.Append(b.ToString("x2"));
                    }
                }
            }
            // A null array, an empty array or a zero length all come out as "0x<EMPTY>".
            if (cnt == 0)
            {
                builder.Append("<EMPTY>");
            }

            return builder.ToString();
        }

        /// <summary>
        /// Returns a new byte array where all the bytes have a given value
        /// </summary>
        /// <param name="value">default byte value</param>
        /// <param name="size">new array size</param>
        public static Byte[] CreateArray(Byte value, Int32 size)
        {
            // A zero or negative size gives an empty array instead of throwing.
            Byte[] tmp = new Byte[Math.Max(0, size)];
            for (int i = 0; i < tmp.Length; i++)
            {
                tmp[i] = value;
            }
            return tmp;
        }

        /// <summary>
        /// Swaps an array according to the fit of a given struct inside a given group size.
        /// Both struct and group type sizes must be a proportion of the array size.
        /// The group must be a proportion of the struct size (size greater than one).
        /// </summary>
        /// <param name="value">src array to swap</param>
        /// <param name="structType">type of elements used to split src array</param>
        /// <param name="groupType">type of elements of a group used to determine how array elements locations are swapped</param>
        public static Byte[] Swap(Byte[] value, TypeCode structType, TypeCode groupType)
        {
            // IsDefined is checked before the map lookup. An out-of-range cast value reports
            // "invalid", while a defined code missing from TypeCodeMap, such as TypeCode.String,
            // reports "unsupported".
            if (!Enum.IsDefined(typeof(TypeCode), structType))
            {
                throw new ArgumentException("invalid struct specified");
            }
            if (!TypeCodeMap.ContainsKey(structType))
            {
                throw new ArgumentException("unsupported struct specified");
            }
            if (!Enum.IsDefined(typeof(TypeCode), groupType))
            {
                throw new ArgumentException("invalid group specified");
            }
            if (!TypeCodeMap.ContainsKey(groupType))
            {
                throw new ArgumentException("unsupported group specified");
            }
            Int32 structSize = TypeCodeMap[structType];
            Int32 groupSize = TypeCodeMap[groupType];
            // The group must hold a whole number of structs. Every size in TypeCodeMap is a power
            // of two, so in practice only a group smaller than the struct fails here.
            if (groupSize < structSize || groupSize % structSize != 0)
            {
                throw new ArgumentException(groupType.ToString() + " must be a proportion of " + structType.ToString());
            }
            // The group byte size becomes a struct count for the three-argument overload. Int16
            // structs in Int32 groups give 2, so the two 16-bit halves of every 4-byte word trade
            // places and each keeps its byte order. Byte structs in Int64 groups give 8, which
            // reverses each 8-byte run.
            Int32 multiplier = groupSize / structSize;
            return Swap(value, structSize, multiplier);
        }

        /// <summary>
        /// Swaps an array according to the size of a struct.
        /// The struct size must be a proportion of the array size and greater than one.
        /// </summary>
        /// <param name="value">src array to swap</param>
        /// <param name="structType">type of elements used to split src array</param>
        public static Byte[] Swap(Byte[] value, TypeCode structType)
        {
            // As in the two-type overload, an undefined code and an unmapped code are reported
            // separately before the size lookup.
            if (!Enum.IsDefined(typeof(TypeCode), structType))
            {
                throw new ArgumentException("invalid struct specified");
            }
            if (!TypeCodeMap.ContainsKey(structType))
            {
                throw new ArgumentException("unsupported struct specified");
            }
            Int32 structSize = TypeCodeMap[structType];
            return Swap(value, structSize);
        }

        /// <summary>
        /// Swaps an array according to the size of a struct.
        /// The struct size must be a proportion of the array size and greater than one.
        /// </summary>
        /// <param name="value">src array to swap</param>
        /// <param name="structSize">size of each struct used to split src array</param>
        public static Byte[] Swap(Byte[] value, Int32 structSize)
        {
            if (value != null)
            {
                Int32 valueSize = value.Length;
                // structSize < 1 is tested first, so a zero size never reaches the modulo here or
                // the division below. Either would throw DivideByZeroException.
                if (structSize < 1 || valueSize % structSize != 0)
                {
                    throw new IndexOutOfRangeException("struct size must be at least 1 and the array must be a proportion of the struct size; array size = " + valueSize + ", struct size = " + structSize);
                }
                // The whole array forms one group, so the order of structs across the array is
                // reversed and the bytes inside each struct keep their order. With structSize 2, a
                // b c d e f becomes e f c d a b, and with structSize 1 it is a plain reversal. An
                // empty array yields a group count of 0, which the three-argument overload rejects
                // with IndexOutOfRangeException.
                Int32 groupSize = value.Length / structSize;
                return Swap(value, structSize, groupSize);
            }
            return null;
        }

        /// <summary>
        /// Swaps an array according to a given struct fit inside a given group size.
        /// Both struct and group size must be a proportion of the array size.
        /// The group must be a proportion of the struct size (size greater than one).
        /// </summary>
        /// <param name="value">src array to swap</param>
        /// <param name="structSize">size of each struct used to split src array</param>
        /// <param name="groupSize">multiplier</param>
        public static Byte[] Swap(Byte[] value, Int32 structSize, Int32 groupSize)
        {
            // A null array gives null before any size check, so invalid sizes go unreported for
            // null input.
            if (value == null)
            {
                return null;
            }
            Int32 valueSize = value.Length;
            // Here groupSize counts structs per group, not bytes. dataMultiple is the byte length
            // of one group: structSize 2 and groupSize 3 give 6.
            Int32 dataMultiple = groupSize * structSize;
            // structSize < 1 short-circuits, so the modulo never runs with a zero divisor.
            if (structSize < 1 || valueSize % structSize != 0)
            {
                throw new IndexOutOfRangeException("struct size must be at least 1 and the array must be a proportion of the struct size; array size = " + valueSize + ", struct size = " + structSize);
            }
            // groupSize < 1 short-circuits, so valueSize % dataMultiple is never evaluated with
            // dataMultiple 0. The array length must be a multiple of the group byte length: 12
            // bytes with structSize 2 and groupSize 4 (8 bytes) throw.
            if (groupSize < 1 || valueSize % dataMultiple != 0)
            {
                throw new IndexOutOfRangeException("group size must be at least 1 and the array must be a proportion of the product of the struct size and group size; array size = " + valueSize + ", struct size = " + structSize + ", group size = " + groupSize);
            }
            Int32 structDataIndex = -1;
            Int32 invStructGroupIndex = -1;
            Int32 invStructByteIndex = -1;
            Int32 destByteIndex = -1;
            Int32 destDataIndex = -1;
            // The result is always a new array of the same length and the source is never written.
            // The mapping permutes struct slots within each group, so every destination index is
            // written exactly once.
            Byte[] tmp = new Byte[valueSize];
            // Each byte keeps its offset inside its struct and its group's block, while the
            // struct's slot within the group is mirrored. With structSize 2 and groupSize 2, bytes
            // a b c d e f g h become c d a b g h e f. Index 2 has struct offset 0 and slot 1, its
            // block starts at 0, and the mirrored slot gives (2-1-1)*2 = 0, so it goes to 0.
            for (Int32 srcDataIndex = 0; srcDataIndex < valueSize; srcDataIndex++)
            {
                structDataIndex = srcDataIndex % structSize;
                invStructGroupIndex = (srcDataIndex % dataMultiple) / structSize;
                // Byte offset where this byte's group starts; integer division rounds down, so
                // index 6 with dataMultiple 4 gives 4.
                Int32 structGroupIndex = (srcDataIndex / dataMultiple) * dataMultiple;
                // Mirrored slot as a byte offset. With groupSize 3, slot 0 moves to slot 2, slot 1
                // stays, and with structSize 4 slot 2 becomes offset 8.
                invStructByteIndex = (groupSize - 1 - invStructGroupIndex) * structSize;
                destByteIndex = structDataIndex;
                destDataIndex = structGroupIndex + invStructByteIndex + destByteIndex;
                tmp[destDataIndex] = value[srcDataIndex];
            }
            return tmp;
        }

        /// <summary>
        /// returns an array of system bytes given an IEnumerable of booleans
        /// </summary>
        /// <param name="value">src booleans and groups</param>
        public static Byte[] GetByteArray(IEnumerable<Boolean> value)
        {
            if (value != null)
            {
                List<Byte> result = new List<Byte>();
                foreach (var item in value)
                {
                    // BitConverter gives one byte per Boolean (1 or 0), so the result has one byte
                    // per item.
                    result.AddRange(GetBytes(item));
                }
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// returns an array of system bytes given an IEnumerable of bytes
        /// </summary>
        /// <param name="value">src bytes and groups</param>
        public static Byte[] GetByteArray(IEnumerable<Byte> value)
        {
            if (value != null)
            {
                List<Byte> result = new List<Byte>();
                foreach (var item in value)
                {
                    // One byte per item, copied as is.
                    result.AddRange(GetBytes(item));
                }
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// returns an array of system bytes given an IEnumerable of signed bytes
        /// </summary>
        /// <param name="value">src signed bytes and groups</param>
        public static Byte[] GetByteArray(IEnumerable<SByte> value)
        {
            if (value != null)
            {
                List<Byte> result = new List<Byte>();
                foreach (var item in value)
                {
                    // One byte per item with the bits kept, so -1 becomes 0xFF.
                    result.AddRange(GetBytes(item));
                }
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// returns an array of bytes given an IEnumerable of unsigned shorts
        /// </summary>
        /// <param name="value">src unsigned shorts and groups</param>
        /// <param name="order">byte order</param>
        public static Byte[] GetByteArray(IEnumerable<UInt16> value, ByteOrder order)
        {
            if (value != null)
            {
                List<Byte> result = new List<Byte>();
                foreach (var item in value)
                {
                    // Each item is converted and reordered on its own, so items keep their order
                    // and only the bytes within each item follow order. 0x0102 and 0x0304 give 01
                    // 02 03 04 whenever GetBytes returns big-endian bytes.
                    result.AddRange(GetBytes(item, order));
                }
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// returns an array of bytes given an IEnumerable of signed shorts
        /// </summary>
        /// <param name="value">src signed shorts and groups</param>
        /// <param name="order">byte order</param>
        public static Byte[] GetByteArray(IEnumerable<Int16> value, ByteOrder order)
        {
            if (value != null)
            {
                List<Byte> result = new List<Byte>();
                foreach (var item in value)
                {
                    result.AddRange(GetBytes(item, order));
                }
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// returns an array of bytes given an IEnumerable of unsigned ints
        /// </summary>
        /// <param name="value">src unsigned ints and groups</param>
        /// <param name="order">byte order</param>
        public static Byte[] GetByteArray(IEnumerable<UInt32> value, ByteOrder order)
        {
            if (value != null)
            {
                List<Byte> result = new List<Byte>();
                foreach (var item in value)
                {
                    result.AddRange(GetBytes(item, order));
                }
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// returns an array of bytes given an IEnumerable of signed ints
        /// </summary>
        /// <param name="value">src signed ints and groups</param>
        /// <param name="order">byte order</param>
        public static Byte[] GetByteArray(IEnumerable<Int32> value, ByteOrder order)
        {
            if (value != null)
            {
                List<Byte> result = new List<Byte>();
                foreach (var item in value)
                {
                    result.AddRange(GetBytes(item, order));
                }
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// returns an array of bytes given an IEnumerable of unsigned longs
        /// </summary>
        /// <param name="value">src unsigned longs and groups</param>
        /// <param name="order">byte order</param>
        public static Byte[] GetByteArray(IEnumerable<UInt64> value, ByteOrder order)
        {
            if (value != null)
            {
                List<Byte> result = new List<Byte>();
                foreach (var item in value)
                {
                    result.AddRange(GetBytes(item, order));
                }
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// returns an array of bytes given an IEnumerable of signed longs
        /// </summary>
        /// <param name="value">src signed longs and groups</param>
        /// <param name="order">byte order</param>
        public static Byte[] GetByteArray(IEnumerable<Int64> value, ByteOrder order)
        {
            if (value != null)
            {
                List<Byte> result = new List<Byte>();
                foreach (var item in value)
                {
                    result.AddRange(GetBytes(item, order));
                }
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// returns an array of bytes given an IEnumerable of singles
        /// </summary>
        /// <param name="value">src singles and groups</param>
        /// <param name="order">byte order</param>
        public static Byte[] GetByteArray(IEnumerable<Single> value, ByteOrder order)
        {
            if (value != null)
            {
                List<Byte> result = new List<Byte>();
                foreach (var item in value)
                {
                    result.AddRange(GetBytes(item, order));
                }
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// returns an array of bytes given an IEnumerable of doubles
        /// </summary>
        /// <param name="value">src doubles and groups</param>
        /// <param name="order">byte order</param>
        public static Byte[] GetByteArray(IEnumerable<Double> value, ByteOrder order)
        {
            if (value != null)
            {
                List<Byte> result = new List<Byte>();
                foreach (var item in value)
                {
                    result.AddRange(GetBytes(item, order));
                }
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// returns an array of bytes given an IEnumerable of characters
        /// </summary>
        /// <param name="value">src chars and groups</param>
        /// <param name="order">byte order</param>
        public static Byte[] GetByteArray(IEnumerable<Char> value, ByteOrder order)
        {
            if (value != null)
            {
                List<Byte> result = new List<Byte>();
                foreach (var item in value)
                {
                    result.AddRange(GetBytes(item, order));
                }
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// returns an array of bytes given an IEnumerable of decimals
        /// </summary>
        /// <param name="value">src decimals and groups</param>
        /// <param name="order">byte order</param>
        public static Byte[] GetByteArray(IEnumerable<Decimal> value, ByteOrder order)
        {
            if (value != null)
            {
                List<Byte> result = new List<Byte>();
                foreach (var item in value)
                {
                    // Each decimal adds 16 bytes, laid out as in GetBytes(Decimal).
                    result.AddRange(GetBytes(item, order));
                }
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// returns an array of bytes given an IEnumerable of unsigned shorts
        /// </summary>
        /// <param name="value">src unsigned shorts</param>
        public static Byte[] GetByteArray(IEnumerable<UInt16> value)
        {
            // DefaultByteOrder is read at call time, so a later change to it changes what this
            // overload produces.
            return GetByteArray(value, DefaultByteOrder);
        }

        /// <summary>
        /// returns an array of systme bytes given an IEnumerable of signed shorts
        /// </summary>
        /// <param name="value">src signed shorts</param>
        public static Byte[] GetByteArray(IEnumerable<Int16> value)
        {
            return GetByteArray(value, DefaultByteOrder);
        }

        /// <summary>
        /// returns an array of bytes given an IEnumerable of unsigned ints
        /// </summary>
        /// <param name="value">src unsigned ints</param>
        public static Byte[] GetByteArray(IEnumerable<UInt32> value)
        {
            return GetByteArray(value, DefaultByteOrder);
        }

        /// <summary>
        /// returns an array of system bytes given an IEnumerable of signed ints
        /// </summary>
        /// <param name="value">src signed ints</param>
        public static Byte[] GetByteArray(IEnumerable<Int32> value)
        {
            return GetByteArray(value, DefaultByteOrder);
        }

        /// <summary>
        /// returns an array of bytes given an IEnumerable of unsigned longs
        /// </summary>
        /// <param name="value">src unsigned longs</param>
        public static Byte[] GetByteArray(IEnumerable<UInt64> value)
        {
            return GetByteArray(value, DefaultByteOrder);
        }

        /// <summary>
        /// returns an array of system bytes given an IEnumerable of signed longs
        /// </summary>
        /// <param name="value">src signed longs</param>
        public static Byte[] GetByteArray(IEnumerable<Int64> value)
        {
            return GetByteArray(value, DefaultByteOrder);
        }

        /// <summary>
        /// returns an array of system bytes given an IEnumerable of singles
        /// </summary>
        /// <param name="value">src singles</param>
        public static Byte[] GetByteArray(IEnumerable<Single> value)
        {
            return GetByteArray(value, DefaultByteOrder);
        }

        /// <summary>
        /// returns an array of bytes given an IEnumerable of doubles
        /// </summary>
        /// <param name="value">src doubles</param>
        public static Byte[] GetByteArray(IEnumerable<Double> value)
        {
            return GetByteArray(value, DefaultByteOrder);
        }

        /// <summary>
        /// returns an array of bytes given an IEnumerable of characters
        /// </summary>
        /// <param name="value">src chars</param>
        public static Byte[] GetByteArray(IEnumerable<Char> value)
        {
            return GetByteArray(value, DefaultByteOrder);
        }

        /// <summary>
        /// returns an array of bytes given an IEnumerable of decimals
        /// </summary>
        /// <param name="value">src decimals</param>
        public static Byte[] GetByteArray(IEnumerable<Decimal> value)
        {
            return GetByteArray(value, DefaultByteOrder);
        }

        /// <summary>
        /// returns an array of booleans converted from an IEnumerable of system bytes
        /// </summary>
        /// <param name="value">src bytes and groups</param>
        public static Boolean[] ToBooleanArray(IEnumerable<Byte> value)
        {
            if (value != null)
            {
                List<Boolean> result = new List<Boolean>();
                foreach (var item in value)
                {
                    // Each byte becomes one Boolean, and any non-zero byte reads as true.
                    result.Add(ToBoolean(GetBytes(item), 0));
                }
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// returns an array of system bytes converted from an IEnumerable of system bytes
        /// </summary>
        /// <param name="value">src bytes and groups</param>
        public static Byte[] ToByteArray(IEnumerable<Byte> value)
        {
            if (value != null)
            {
                // An existing Byte[] is returned as the same instance without copying, so writes
                // to the result reach the caller's array.
                if (value is Byte[])
                {
                    return (Byte[])value;
                }
                // Any other sequence is enumerated once and copied in enumeration order.
                List<Byte> result = new List<Byte>();
                foreach (var item in value)
                {
                    result.Add(item);
                }
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// returns an array of signed bytes converted from an IEnumerable of system bytes
        /// </summary>
        /// <param name="value">src bytes and groups</param>
        public static SByte[] ToSByteArray(IEnumerable<Byte> value)
        {
            if (value != null)
            {
                List<SByte> result = new List<SByte>();
                foreach (var item in value)
                {
                    // Each byte is reinterpreted with its bits kept, so 0x80 reads as -128.
                    result.Add(ToSByte(GetBytes(item), 0));
                }
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// returns an array of unsigned shorts converted from an IEnumerable of system bytes
        /// </summary>
        /// <param name="value">src bytes</param>
        /// <param name="order">byte order</param>
        public static UInt16[] ToUInt16Array(IEnumerable<Byte> value, ByteOrder order)
        {
            if (value != null)
            {
                List<UInt16> result = new List<UInt16>();
                Byte[] tmp = ToByteArray(value);
                // Reads in 2-byte steps, so the length must be a multiple of 2 or the last read
                // throws ArgumentException from BitConverter. An empty input gives an empty array
                // and null gives null.
                for (int i = 0; i < tmp.Length; i += TypeCodeMap[TypeCode.UInt16])
                {
                    result.Add(ToUInt16(tmp, i, order));
                }
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// returns an array of signed shorts converted from an IEnumerable of system bytes
        /// </summary>
        /// <param name="value">src bytes</param>
        /// <param name="order">byte order</param>
        public static Int16[] ToInt16Array(IEnumerable<Byte> value, ByteOrder order)
        {
            if (value != null)
            {
                List<Int16> result = new List<Int16>();
                Byte[] tmp = ToByteArray(value);
                // Reads in 2-byte steps; an odd length makes the last read throw.
                for (int i = 0; i < tmp.Length; i += TypeCodeMap[TypeCode.Int16])
                {
                    result.Add(ToInt16(tmp, i, order));
                }
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// returns an array of unsigned ints converted from an IEnumerable of system bytes
        /// </summary>
        /// <param name="value">src bytes</param>
        /// <param name="order">byte order</param>
        public static UInt32[] ToUInt32Array(IEnumerable<Byte> value, ByteOrder order)
        {
            if (value != null)
            {
                List<UInt32> result = new List<UInt32>();
                Byte[] tmp = ToByteArray(value);
                // Reads in 4-byte steps; a trailing partial value makes the last read throw.
                for (int i = 0; i < tmp.Length; i += TypeCodeMap[TypeCode.UInt32])
                {
                    result.Add(ToUInt32(tmp, i, order));
                }
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// returns an array of signed ints converted from an IEnumerable of system bytes
        /// </summary>
        /// <param name="value">src bytes</param>
        /// <param name="order">byte order</param>
        public static Int32[] ToInt32Array(IEnumerable<Byte> value, ByteOrder order)
        {
            if (value != null)
            {
                List<Int32> result = new List<Int32>();
                Byte[] tmp = ToByteArray(value);
                // Reads in 4-byte steps; a trailing partial value makes the last read throw.
                for (int i = 0; i < tmp.Length; i += TypeCodeMap[TypeCode.Int32])
                {
                    result.Add(ToInt32(tmp, i, order));
                }
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// returns an array of unsigned longs converted from an IEnumerable of system bytes
        /// </summary>
        /// <param name="value">src bytes</param>
        /// <param name="order">byte order</param>
        public static UInt64[] ToUInt64Array(IEnumerable<Byte> value, ByteOrder order)
        {
            if (value != null)
            {
                List<UInt64> result = new List<UInt64>();
                Byte[] tmp = ToByteArray(value);
                // Reads in 8-byte steps; a trailing partial value makes the last read throw.
                for (int i = 0; i < tmp.Length; i += TypeCodeMap[TypeCode.UInt64])
                {
                    result.Add(ToUInt64(tmp, i, order));
                }
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// returns an array of signed longs converted from an IEnumerable of system bytes
        /// </summary>
        /// <param name="value">src bytes</param>
        /// <param name="order">byte order</param>
        public static Int64[] ToInt64Array(IEnumerable<Byte> value, ByteOrder order)
        {
            if (value != null)
            {
                List<Int64> result = new List<Int64>();
                Byte[] tmp = ToByteArray(value);
                // Reads in 8-byte steps; a trailing partial value makes the last read throw.
                for (int i = 0; i < tmp.Length; i += TypeCodeMap[TypeCode.Int64])
                {
                    result.Add(ToInt64(tmp, i, order));
                }
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// returns an array of singles converted from an IEnumerable of system bytes
        /// </summary>
        /// <param name="value">src bytes</param>
        /// <param name="order">byte order</param>
        public static Single[] ToSingleArray(IEnumerable<Byte> value, ByteOrder order)
        {
            if (value != null)
            {
                List<Single> result = new List<Single>();
                Byte[] tmp = ToByteArray(value);
                // Reads in 4-byte steps; a trailing partial value makes the last read throw.
                for (int i = 0; i < tmp.Length; i += TypeCodeMap[TypeCode.Single])
                {
                    result.Add(ToSingle(tmp, i, order));
                }
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// returns an array of doubles converted from an IEnumerable of system bytes
        /// </summary>
        /// <param name="value">src bytes</param>
        /// <param name="order">byte order</param>
        public static Double[] ToDoubleArray(IEnumerable<Byte> value, ByteOrder order)
        {
            if (value != null)
            {
                List<Double> result = new List<Double>();
                Byte[] tmp = ToByteArray(value);
                // Reads in 8-byte steps; a trailing partial value makes the last read throw.
                for (int i = 0; i < tmp.Length; i += TypeCodeMap[TypeCode.Double])
                {
                    result.Add(ToDouble(tmp, i, order));
                }
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// returns an array of characters converted from an IEnumerable of system bytes
        /// </summary>
        /// <param name="value">src bytes</param>
        /// <param name="order">byte order</param>
        public static Char[] ToCharArray(IEnumerable<Byte> value, ByteOrder order)
        {
            if (value != null)
            {
                List<Char> result = new List<Char>();
                Byte[] tmp = ToByteArray(value);
                // Reads 2-byte UTF-16 code units, so no text encoding is applied; an odd length
                // makes the last read throw.
                for (int i = 0; i < tmp.Length; i += TypeCodeMap[TypeCode.Char])
                {
                    result.Add(ToChar(tmp, i, order));
                }
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// returns an array decimals converted from an IEnumerable of system bytes
        /// </summary>
        /// <param name="value">src bytes</param>
        /// <param name="order">byte order</param>
        public static Decimal[] ToDecimalArray(IEnumerable<Byte> value, ByteOrder order)
        {
            if (value != null)
            {
                List<Decimal> result = new List<Decimal>();
                Byte[] tmp = ToByteArray(value);
                // Reads in 16-byte steps; a trailing partial block makes ReadDecimal throw
                // EndOfStreamException.
                for (int i = 0; i < tmp.Length; i += TypeCodeMap[TypeCode.Decimal])
                {
                    result.Add(ToDecimal(tmp, i, order));
                }
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// returns an array of unsigned shorts converted from an IEnumerable of system bytes
        /// </summary>
        /// <param name="value">src bytes</param>
        public static UInt16[] ToUInt16Array(IEnumerable<Byte> value)
        {
            // DefaultByteOrder is passed, so bytes are read without reversal.
            return ToUInt16Array(value, DefaultByteOrder);
        }

        /// <summary>
        /// returns an array of signed shorts converted from an IEnumerable of system bytes
        /// </summary>
        /// <param name="value">src bytes</param>
        public static Int16[] ToInt16Array(IEnumerable<Byte> value)
        {
            return ToInt16Array(value, DefaultByteOrder);
        }

        /// <summary>
        /// returns an array of unsigned ints converted from an IEnumerable of system bytes
        /// </summary>
        /// <param name="value">src bytes</param>
        public static UInt32[] ToUInt32Array(IEnumerable<Byte> value)
        {
            return ToUInt32Array(value, DefaultByteOrder);
        }

        /// <summary>
        /// returns an array of signed ints converted from an IEnumerable of system bytes
        /// </summary>
        /// <param name="value">src bytes</param>
        public static Int32[] ToInt32Array(IEnumerable<Byte> value)
        {
            return ToInt32Array(value, DefaultByteOrder);
        }

        /// <summary>
        /// returns an array of unsigned longs converted from an IEnumerable of system bytes
        /// </summary>
        /// <param name="value">src bytes</param>
        public static UInt64[] ToUInt64Array(IEnumerable<Byte> value)
        {
            return ToUInt64Array(value, DefaultByteOrder);
        }

        /// <summary>
        /// returns an array of signed longs converted from an IEnumerable of system bytes
        /// </summary>
        /// <param name="value">src bytes</param>
        public static Int64[] ToInt64Array(IEnumerable<Byte> value)
        {
            return ToInt64Array(value, DefaultByteOrder);
        }

        /// <summary>
        /// returns an array of singles converted from an IEnumerable of system bytes
        /// </summary>
        /// <param name="value">src bytes</param>
        public static Single[] ToSingleArray(IEnumerable<Byte> value)
        {
            return ToSingleArray(value, DefaultByteOrder);
        }

        /// <summary>
        /// returns an array of doubles converted from an IEnumerable of system bytes
        /// </summary>
        /// <param name="value">src bytes</param>
        public static Double[] ToDoubleArray(IEnumerable<Byte> value)
        {
            return ToDoubleArray(value, DefaultByteOrder);
        }

        /// <summary>
        /// returns an array of characters converted from an IEnumerable of system bytes
        /// </summary>
        /// <param name="value">src bytes</param>
        public static Char[] ToCharArray(IEnumerable<Byte> value)
        {
            return ToCharArray(value, DefaultByteOrder);
        }

        /// <summary>
        /// returns an array decimals converted from an IEnumerable of system bytes
        /// </summary>
        /// <param name="value">src bytes</param>
        public static Decimal[] ToDecimalArray(IEnumerable<Byte> value)
        {
            return ToDecimalArray(value, DefaultByteOrder);
        }

        #endregion Array Functions

        #region To Byte

        /// <summary>
        /// returns a system byte representing a boolean
        /// </summary>
        /// <param name="value">src boolean</param>
        public static Byte[] GetBytes(Boolean value)
        {
            // BitConverter gives a single byte, 1 for true and 0 for false.
            return BitConverter.GetBytes(value);
        }

        /// <summary>
        /// returns a system byte representing a system byte
        /// </summary>
        /// <param name="value">src system byte</param>
        public static Byte[] GetBytes(Byte value)
        {
            return new Byte[] { value };
        }

        /// <summary>
        /// returns an array of system bytes representing a signed byte
        /// </summary>
        /// <param name="value">src signed byte</param>
        public static Byte[] GetBytes(SByte value)
        {
            // In the default unchecked context the bits are kept, so -1 becomes 0xFF and -128
            // becomes 0x80.
            return new Byte[] { (Byte)value };
        }

        /// <summary>
        /// returns an array of bytes representing an unsigned short
        /// </summary>
        /// <param name="value">src unsigned short</param>
        /// <param name="order">byte order to use</param>
        public static Byte[] GetBytes(UInt16 value, ByteOrder order)
        {
            // BitConverter gives bytes in system order, and they are reversed only when order
            // differs from DefaultByteOrder. While DefaultByteOrder equals SystemByteOrder, the
            // result is in the requested order: on a little-endian system 0x1234 with big-endian
            // order gives 12 34.
            return ToDefaultByteOrder(BitConverter.GetBytes(value), order);
        }

        /// <summary>
        /// returns an array of bytes representing a signed short
        /// </summary>
        /// <param name="value">src signed short</param>
        /// <param name="order">byte order to use</param>
        public static Byte[] GetBytes(Int16 value, ByteOrder order)
        {
            return ToDefaultByteOrder(BitConverter.GetBytes(value), order);
        }

        /// <summary>
        /// returns an array of bytes representing an unsigned int
        /// </summary>
        /// <param name="value">src unsigned int</param>
        /// <param name="order">byte order to use</param>
        public static Byte[] GetBytes(UInt32 value, ByteOrder order)
        {
            return ToDefaultByteOrder(BitConverter.GetBytes(value), order);
        }

        /// <summary>
        /// returns an array of system bytes representing a signed int
        /// </summary>
        /// <param name="value">src signed int</param>
        /// <param name="order">byte order to use</param>
        public static Byte[] GetBytes(Int32 value, ByteOrder order)
        {
            return ToDefaultByteOrder(BitConverter.GetBytes(value), order);
        }

        /// <summary>
        /// returns an array of bytes representing an unsigned long
        /// </summary>
        /// <param name="value">src unsigned long</param>
        /// <param name="order">byte order to use</param>
        public static Byte[] GetBytes(UInt64 value, ByteOrder order)
        {
            return ToDefaultByteOrder(BitConverter.GetBytes(value), order);
        }

        /// <summary>
        /// returns an array of bytes representing a signed long
        /// </summary>
        /// <param name="value">src signed long</param>
        /// <param name="order">byte order to use</param>
        public static Byte[] GetBytes(Int64 value, ByteOrder order)
        {
            return ToDefaultByteOrder(BitConverter.GetBytes(value), order);
        }

        /// <summary>
        /// returns an array of bytes representing a single
        /// </summary>
        /// <param name="value">src single</param>
        /// <param name="order">byte order to use</param>
        public static Byte[] GetBytes(Single value, ByteOrder order)
        {
            return ToDefaultByteOrder(BitConverter.GetBytes(value), order);
        }

        /// <summary>
        /// returns an array of bytes representing a double
        /// </summary>
        /// <param name="value">src double</param>
        /// <param name="order">byte order to use</param>
        public static Byte[] GetBytes(Double value, ByteOrder order)
        {
            return ToDefaultByteOrder(BitConverter.GetBytes(value), order);
        }

        /// <summary>
        /// returns an array of bytes representing a character
        /// </summary>
        /// <param name="value">src character</param>
        /// <param name="order">byte order to use</param>
        public static Byte[] GetBytes(Char value, ByteOrder order)
        {
            return ToDefaultByteOrder(BitConverter.GetBytes(value), order);
        }

        /// <summary>
        /// returns an array of bytes representing a decimal
        /// </summary>
        /// <param name="value">src decimal</param>
        /// <param name="order">byte order to use</param>
        public static Byte[] GetBytes(Decimal value, ByteOrder order)
        {
            //there is no such call in BitConverter class
            Byte[] result = null;
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    // BinaryWriter writes a decimal as 16 bytes, which matches the Decimal size in
                    // TypeCodeMap.
                    bw.Write(value);
                    result = ms.ToArray();
                }
            }
            // The 16 bytes are reversed as one block, not per 4-byte field, so ToDecimal must
            // reverse the same whole block to read the value back.
            return ToDefaultByteOrder(result, order);
        }

        /// <summary>
        /// returns an array of bytes representing an unsigned short
        /// </summary>
        /// <param name="value">src unsigned short</param>
        public static Byte[] GetBytes(UInt16 value)
        {
            // Passing DefaultByteOrder means no reversal, so the result is BitConverter's
            // system-order bytes.
            return GetBytes(value, DefaultByteOrder);
        }

        /// <summary>
        /// returns an array of system bytes representing a signed short
        /// </summary>
        /// <param name="value">src signed short</param>
        public static Byte[] GetBytes(Int16 value)
        {
            return GetBytes(value, DefaultByteOrder);
        }

        /// <summary>
        /// returns an array of bytes representing an unsigned int
        /// </summary>
        /// <param name="value">src unsigned int</param>
        public static Byte[] GetBytes(UInt32 value)
        {
            return GetBytes(value, DefaultByteOrder);
        }

        /// <summary>
        /// returns an array of bytes representing a signed int
        /// </summary>
        /// <param name="value">src signed int</param>
        public static Byte[] GetBytes(Int32 value)
        {
            return GetBytes(value, DefaultByteOrder);
        }

        /// <summary>
        /// returns an array of bytes representing an unsigned long
        /// </summary>
        /// <param name="value">src unsigned long</param>
        public static Byte[] GetBytes(UInt64 value)
        {
            return GetBytes(value, DefaultByteOrder);
        }

        /// <summary>
        /// returns an array of bytes representing a signed long
        /// </summary>
        /// <param name="value">src signed long</param>
        public static Byte[] GetBytes(Int64 value)
        {
            return GetBytes(value, DefaultByteOrder);
        }

        /// <summary>
        /// returns an array of bytes representing a single
        /// </summary>
        /// <param name="value">src single</param>
        public static Byte[] GetBytes(Single value)
        {
            return GetBytes(value, DefaultByteOrder);
        }

        /// <summary>
        /// returns an array of bytes representing a double
        /// </summary>
        /// <param name="value">src double</param>
        public static Byte[] GetBytes(Double value)
        {
            return GetBytes(value, DefaultByteOrder);
        }

        /// <summary>
        /// returns an array of bytes representing a character
        /// </summary>
        /// <param name="value">src character</param>
        public static Byte[] GetBytes(Char value)
        {
            return GetBytes(value, DefaultByteOrder);
        }

        /// <summary>
        /// returns an array of bytes representing a decimal
        /// </summary>
        /// <param name="value">src decimal</param>
        public static Byte[] GetBytes(Decimal value)
        {
            return GetBytes(value, DefaultByteOrder);
        }

        #endregion To Byte

        #region To Scalar

        /// <summary>
        /// Converts a byte to a boolean.
        /// </summary>
        /// <param name="value">src bytes</param>
        /// <param name="startIndex">src index</param>
        public static Boolean ToBoolean(Byte[] value, Int32 startIndex)
        {
            // Any non-zero byte reads as true.
            return BitConverter.ToBoolean(value, startIndex);
        }

        /// <summary>
        /// Converts a byte to a system byte.
        /// </summary>
        /// <param name="value">src bytes</param>
        /// <param name="startIndex">src index</param>
        public static Byte ToByte(Byte[] value, Int32 startIndex)
        {
            // No clamping here, so an index outside the array throws IndexOutOfRangeException.
            return value[startIndex];
        }

        /// <summary>
        /// Converts a byte to a signed byte.
        /// </summary>
        /// <param name="value">src bytes</param>
        /// <param name="startIndex">src index</param>
        public static SByte ToSByte(Byte[] value, Int32 startIndex)
        {
            // The bits are kept, so 0xFF reads as -1.
            return (SByte)value[startIndex];
        }

        /// <summary>
        /// Converts a byte to an unsigned short, using byte order.
        /// </summary>
        /// <param name="value">src bytes</param>
        /// <param name="startIndex">src index</param>
        /// <param name="order">byte order to use</param>
        public static UInt16 ToUInt16(Byte[] value, Int32 startIndex, ByteOrder order)
        {
            // When order matches DefaultByteOrder, the bytes are read in place in BitConverter's
            // system order. Otherwise a 2-byte slice is copied, reversed and read from 0, so the
            // source is never modified. With a little-endian default, bytes 12 34 read in the
            // other order give 0x1234. A slice cut short by SubSet's clamping makes BitConverter
            // throw ArgumentException.
            return (order == DefaultByteOrder) ?
                BitConverter.ToUInt16(value, startIndex) :
                BitConverter.ToUInt16(Reverse(SubSet(value, startIndex, TypeCodeMap[TypeCode.UInt16])), 0);
        }

        /// <summary>
        /// Converts a byte to a signed short, using byte order.
        /// </summary>
        /// <param name="value">src bytes</param>
        /// <param name="startIndex">src index</param>
        /// <param name="order">byte order to use</param>
        public static Int16 ToInt16(Byte[] value, Int32 startIndex, ByteOrder order)
        {
            // Same rule as ToUInt16: a reversed read works on a 2-byte copy and leaves the source
            // unchanged.
            return (order == DefaultByteOrder) ?
                BitConverter.ToInt16(value, startIndex) :
                BitConverter.ToInt16(Reverse(SubSet(value, startIndex, TypeCodeMap[TypeCode.Int16])), 0);
        }

        /// <summary>
        /// Converts a byte to an unsigned int, using byte order.
        /// </summary>
        /// <param name="value">src bytes</param>
        /// <param name="startIndex">src index</param>
        /// <param name="order">byte order to use</param>
        public static UInt32 ToUInt32(Byte[] value, Int32 startIndex, ByteOrder order)
        {
            // Same rule as ToUInt16, with a 4-byte slice on the reversed path.
            return (order == DefaultByteOrder) ?
                BitConverter.ToUInt32(value, startIndex) :
                BitConverter.ToUInt32(Reverse(SubSet(value, startIndex, TypeCodeMap[TypeCode.UInt32])), 0);
        }

        /// <summary>
        /// Converts a byte to a signed int, using byte order.
        /// </summary>
        /// <param name="value">src bytes</param>
        /// <param name="startIndex">src index</param>
        /// <param name="order">byte order to use</param>
        public static Int32 ToInt32(Byte[] value, Int32 startIndex, ByteOrder order)
        {
            // Same rule as ToUInt16, with a 4-byte slice on the reversed path.
            return (order == DefaultByteOrder) ?
                BitConverter.ToInt32(value, startIndex) :
                BitConverter.ToInt32(Reverse(SubSet(value, startIndex, TypeCodeMap[TypeCode.Int32])), 0);
        }

        /// <summary>
        /// Converts a byte to an unsigned long, using byte order.
        /// </summary>
        /// <param name="value">src bytes</param>
        /// <param name="startIndex">src index</param>
        /// <param name="order">byte order to use</param>
        public static UInt64 ToUInt64(Byte[] value, Int32 startIndex, ByteOrder order)
        {
            // Same rule as ToUInt16, with an 8-byte slice on the reversed path.
            return (order == DefaultByteOrder) ?
                BitConverter.ToUInt64(value, startIndex) :
                BitConverter.ToUInt64(Reverse(SubSet(value, startIndex, TypeCodeMap[TypeCode.UInt64])), 0);
        }

        /// <summary>
        /// Converts a byte to a signed long, using byte order.
        /// </summary>
        /// <param name="value">src bytes</param>
        /// <param name="startIndex">src index</param>
        /// <param name="order">byte order to use</param>
        public static Int64 ToInt64(Byte[] value, Int32 startIndex, ByteOrder order)
        {
            // Same rule as ToUInt16, with an 8-byte slice on the reversed path.
            return (order == DefaultByteOrder) ?
                BitConverter.ToInt64(value, startIndex) :
                BitConverter.ToInt64(Reverse(SubSet(value, startIndex, TypeCodeMap[TypeCode.Int64])), 0);
        }

        /// <summary>
        /// Converts a byte to a single, using byte order.
        /// </summary>
        /// <param name="value">src bytes</param>
        /// <param name="startIndex">src index</param>
        /// <param name="order">byte order to use</param>
        public static Single ToSingle(Byte[] value, Int32 startIndex, ByteOrder order)
        {
            // Same rule as ToUInt16; the reversed 4-byte slice is read as an IEEE single.
            return (order == DefaultByteOrder) ?
                BitConverter.ToSingle(value, startIndex) :
                BitConverter.ToSingle(Reverse(SubSet(value, startIndex, TypeCodeMap[TypeCode.Single])), 0);
        }

        /// <summary>
        /// Converts a byte to a double, using byte order.
        /// </summary>
        /// <param name="value">src bytes</param>
        /// <param name="startIndex">src index</param>
        /// <param name="order">byte order to use</param>
        public static Double ToDouble(Byte[] value, Int32 startIndex, ByteOrder order)
        {
            // Same rule as ToUInt16; the reversed 8-byte slice is read as an IEEE double.
            return (order == DefaultByteOrder) ?
                BitConverter.ToDouble(value, startIndex) :
                BitConverter.ToDouble(Reverse(SubSet(value, startIndex, TypeCodeMap[TypeCode.Double])), 0);
        }

        /// <summary>
        /// Converts a byte to a character, using byte order.
        /// </summary>
        /// <param name="value">src bytes</param>
        /// <param name="startIndex">src index</param>
        /// <param name="order">byte order to use</param>
        public static Char ToChar(Byte[] value, Int32 startIndex, ByteOrder order)
        {
            // Same rule as ToUInt16; a UTF-16 code unit is read from the 2-byte slice.
            return (order == DefaultByteOrder) ?
                BitConverter.ToChar(value, startIndex) :
                BitConverter.ToChar(Reverse(SubSet(value, startIndex, TypeCodeMap[TypeCode.Char])), 0);
        }

        /// <summary>
        /// Converts a byte to a decimal, using byte order.
        /// </summary>
        /// <param name="value">src bytes</param>
        /// <param name="startIndex">src index</param>
        /// <param name="order">byte order to use</param>
        public static Decimal ToDecimal(Byte[] value, Int32 startIndex, ByteOrder order)
        {
            // SubSet always copies 16 bytes, so the source array is never modified. When order
            // differs from DefaultByteOrder the copy is reversed as one block, mirroring
            // GetBytes(Decimal). A slice shorter than 16 bytes makes ReadDecimal throw
            // EndOfStreamException.
            using (MemoryStream _MemoryStream = new MemoryStream(ToDefaultByteOrder(SubSet(value, startIndex, TypeCodeMap[TypeCode.Decimal]), order)))
            {
                using (BinaryReader _BinaryReader = new BinaryReader(_MemoryStream))
                {
                    return _BinaryReader.ReadDecimal();
                }
            }
        }

        /// <summary>
        /// Converts a byte to an unsigned short.
        /// </summary>
        /// <param name="value">src bytes</param>
        /// <param name="startIndex">src index</param>
        public static UInt16 ToUInt16(Byte[] value, Int32 startIndex)
        {
            // With DefaultByteOrder passed in, the read always takes the direct BitConverter path
            // without reversal.
            return ToUInt16(value, startIndex, DefaultByteOrder);
        }

        /// <summary>
        /// Converts a byte to a signed short.
        /// </summary>
        /// <param name="value">src bytes</param>
        /// <param name="startIndex">src index</param>
        public static Int16 ToInt16(Byte[] value, Int32 startIndex)
        {
            return ToInt16(value, startIndex, DefaultByteOrder);
        }

        /// <summary>
        /// Converts a byte to an unsigned int.
        /// </summary>
        /// <param name="value">src bytes</param>
        /// <param name="startIndex">src index</param>
        public static UInt32 ToUInt32(Byte[] value, Int32 startIndex)
        {
            return ToUInt32(value, startIndex, DefaultByteOrder);
        }

        /// <summary>
        /// Converts a byte to a signed int.
        /// </summary>
        /// <param name="value">src bytes</param>
        /// <param name="startIndex">src index</param>
        public static Int32 ToInt32(Byte[] value, Int32 startIndex)
        {
            return ToInt32(value, startIndex, DefaultByteOrder);
        }

        /// <summary>
        /// Converts a byte to an unsigned long.
        /// </summary>
        /// <param name="value">src bytes</param>
        /// <param name="startIndex">src index</param>
        public static UInt64 ToUInt64(Byte[] value, Int32 startIndex)
        {
            return ToUInt64(value, startIndex, DefaultByteOrder);
        }

        /// <summary>
        /// Converts a byte to a signed long.
        /// </summary>
        /// <param name="value">src bytes</param>
        /// <param name="startIndex">src index</param>
        public static Int64 ToInt64(Byte[] value, Int32 startIndex)
        {
            return ToInt64(value, startIndex, DefaultByteOrder);
        }

        /// <summary>
        /// Converts a byte to a single.
        /// </summary>
        /// <param name="value">src bytes</param>
        /// <param name="startIndex">src index</param>
        public static Single ToSingle(Byte[] value, Int32 startIndex)
        {
            return ToSingle(value, startIndex, DefaultByteOrder);
        }

        /// <summary>
        /// Converts a byte to a double.
        /// </summary>
        /// <param name="value">src bytes</param>
        /// <param name="startIndex">src index</param>
        public static Double ToDouble(Byte[] value, Int32 startIndex)
        {
            return ToDouble(value, startIndex, DefaultByteOrder);
        }

        /// <summary>
        /// Converts a byte to a character.
        /// </summary>
        /// <param name="value">src bytes</param>
        /// <param name="startIndex">src index</param>
        public static Char ToChar(Byte[] value, Int32 startIndex)
        {
            return ToChar(value, startIndex, DefaultByteOrder);
        }

        /// <summary>
        /// Converts a byte to a decimal.
        /// </summary>
        /// <param name="value">src bytes</param>
        /// <param name="startIndex">src index</param>
        public static Decimal ToDecimal(Byte[] value, Int32 startIndex)
        {
            return ToDecimal(value, startIndex, DefaultByteOrder);
        }

        #endregion To Scalar
    }
}
