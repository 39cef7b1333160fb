using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace Cynerix.iM2.Level2.Utils
{
    public class ByteConverter
    {
        #region Public Constant Variable Declarations

        /// <summary>
        /// Its code is 0, which makes it the byte used to pad odd-length register data.
        /// </summary>
        public static readonly char NULL_CHAR = '\0';

        #endregion Public Constant Variable Declarations

        #region Internal Static Variable Declarations

        /// <summary>
        /// Byte width of each supported TypeCode. It is used both to step through arrays while
        /// decoding and to size the Swap groups. Types missing from the map are refused by Swap,
        /// and the indexer throws KeyNotFoundException for them.
        /// </summary>
        internal static readonly Dictionary<TypeCode, int> TypeCodeMap;
        internal static readonly ByteOrder SystemByteOrder;

        #endregion Internal Static Variable Declarations

        #region Public Properties

        /// <summary>
        /// Used by every overload that takes no explicit order. Changing it on a shared instance
        /// changes the results of later calls on that instance.
        /// </summary>
        public ByteOrder DefaultByteOrder { get; set; }

        #endregion Public Properties

        #region Public Class Methods

        /// <summary>
        /// Runs before any static or instance member is used, so TypeCodeMap and SystemByteOrder
        /// are always filled when the conversion methods read them.
        /// </summary>
        static ByteConverter()
        {
            // Fixed once when the type loads. Every conversion to the system order compares
            // against this value, never against an instance setting.
            SystemByteOrder = (BitConverter.IsLittleEndian ? ByteOrder.LittleEndian : ByteOrder.BigEndian);
            TypeCodeMap = new Dictionary<TypeCode, int>();
            TypeCodeMap.Add(TypeCode.Boolean, sizeof(bool));
            TypeCodeMap.Add(TypeCode.Byte, sizeof(byte));
            TypeCodeMap.Add(TypeCode.Char, sizeof(char));
            // DateTime has no sizeof in safe C#, so its 8-byte width is given as a literal.
            TypeCodeMap.Add(TypeCode.DateTime, 8);
            TypeCodeMap.Add(TypeCode.Decimal, sizeof(decimal));
            TypeCodeMap.Add(TypeCode.Double, sizeof(double));
            TypeCodeMap.Add(TypeCode.Int16, sizeof(short));
            TypeCodeMap.Add(TypeCode.Int32, sizeof(int));
            TypeCodeMap.Add(TypeCode.Int64, sizeof(long));
            TypeCodeMap.Add(TypeCode.SByte, sizeof(sbyte));
            TypeCodeMap.Add(TypeCode.Single, sizeof(float));
            TypeCodeMap.Add(TypeCode.UInt16, sizeof(ushort));
            TypeCodeMap.Add(TypeCode.UInt32, sizeof(uint));
            TypeCodeMap.Add(TypeCode.UInt64, sizeof(ulong));
        }

        #endregion Public Class Methods

        #region Constructor and Destructor

        /// <summary>
        /// A new converter starts in the machine's own byte order until DefaultByteOrder is set.
        /// </summary>
        public ByteConverter()
        {
            DefaultByteOrder = SystemByteOrder;
        }

        #endregion Constructor and Destructor

        #region Public Static Methods

        /// <summary>
        /// Reverses the bytes in the array specified.
        /// </summary>
        /// <param name="value"></param>
        public static void Reverse(ref byte[] value)
        {
            // Reverses in place. Array.Reverse throws ArgumentNullException for a null array.
            Array.Reverse(value);
        }

        /// <summary>
        /// Reverses and returns the bytes in the array specified.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static byte[] Reverse(byte[] value)
        {
            // Returns a reversed copy, so the caller's array is left untouched. A null input comes
            // back as null.
            if (value != null)
            {
                byte[] result = new byte[value.Length];
                value.CopyTo(result, 0);
                Array.Reverse(result);
                return result;
            }
            return value;
        }

        /// <summary>
        /// The plain order a value of size bytes takes under order: NetInt16 puts only 16-bit values
        /// MSB first, NetInt16Float puts every value MSB first; the plain orders stay as they are.
        /// </summary>
        internal static ByteOrder GetByteOrder(ByteOrder order, int size)
        {
            switch (order)
            {
                case ByteOrder.NetInt16Float:
                    return ByteOrder.BigEndian;
                case ByteOrder.NetInt16:
                    return size == sizeof(short) ? ByteOrder.BigEndian : ByteOrder.LittleEndian;
                default:
                    return order;
            }
        }

        /// <summary>
        /// Converts the array to System byte ordering.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="order"></param>
        public static void ToSystemByteOrder(ref byte[] value, ByteOrder order)
        {
            // Do we need to convert byte order?
            if ((value != null) && (SystemByteOrder != GetByteOrder(order, value.Length)))
            {
                // Convert the byte order.
                Array.Reverse(value);
            }
        }

        /// <summary>
        /// Converts the byte array to System byte ordering.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static byte[] ToSystemByteOrder(byte[] value, ByteOrder order)
        {
            // Do we need to convert byte order?
            if ((value != null) && (SystemByteOrder != GetByteOrder(order, value.Length)))
            {
                // Convert the byte order.
                return Reverse(value);
            }
            // Already in system order, so the same instance is returned without copying; changes
            // to the result also change the input.
            return value;
        }

        /// <summary>
        /// Returns the array subset specified.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="startIndex"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public static byte[] SubSet(byte[] value, int startIndex, int size)
        {
            if (value != null)
            {
                // Range check user specified parameters.
                startIndex = Math.Min(Math.Max(0, startIndex), value.Length - 1);
                // A negative size becomes 0 and an oversized one is cut to the bytes left after
                // startIndex. Example: length 4, startIndex 2, size 10 gives 2 bytes.
                size = Math.Min(Math.Max(0, size), value.Length - startIndex);
                // Copy the length subset to the result array.
                byte[] result = new byte[size];
                // A zero size returns an empty array rather than null, so callers can tell
                // "nothing selected" apart from a null input.
                if (size > 0)
                {
                    Array.Copy(value, startIndex, result, 0, size);
                }
                return result;
            }
            return null;
        }

        /// <summary>
        /// Returns a hex string that represents the byte array.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static string ToHexString(byte[] data, int offset, int length)
        {
            // Counts the bytes actually printed, so "<EMPTY>" is appended only when nothing was
            // printed, for example with null data, an empty array or a length of 0.
            int count = 0;
            StringBuilder text = new StringBuilder();
            // Add the header
            text.Append("0x");
            // Prepare the body.
            if (data != null)
            {
                // Range check user specified parameters.
                offset = Math.Min(Math.Max(0, offset), data.Length - 1);
                // Clamped so that offset + length never runs past the end of the data. Example: 4
                // bytes, offset 1, length 10 gives length 3.
                length = Math.Min(Math.Max(0, length), data.Length - offset);
                int index = 0;
                int end = offset + length;
                foreach (byte item in data)
                {
                    // index is incremented before the upper-bound test, so the test compares a
                    // 1-based position with end. Example: offset 1, length 2 gives end 3 and
                    // prints the bytes at 0-based positions 1 and 2.
                    if ((index++ >= offset) && (index <= end))
                    {
                        ++count;
                        // Two lowercase hex digits per byte with no separators. Example: 0x0a 0xff
                        // prints as "0x0aff".
                        text.Append(item.ToString("x2"));
                    }
                }
            }
            if (count == 0)
            {
                text.Append("<EMPTY>");
            }
            return text.ToString();
        }

        /// <summary>
        /// Creates an array using the value and size specified.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public static byte[] CreateArray(byte value, int size)
        {
            // A negative size gives an empty array instead of an OverflowException.
            byte[] array = new byte[Math.Max(0, size)];
            for (int i = 0; i < array.Length; ++i)
            {
                array[i] = value;
            }
            return array;
        }

        /// <summary>
        /// Returns the converted PLC register value to a byte array.
        /// </summary>
        /// <param name="registers"></param>
        /// <returns></returns>
        public static byte[] ConvertRegistersToByteArray(IEnumerable<UInt16> registers)
        {
            // A null register list gives an empty array, not null.
            byte[] result = new byte[] { };
            if (registers != null)
            {
                // Each register is written big-endian, high byte first, whatever the machine
                // order. Example: register 0x1234 becomes bytes 12 34, so n registers always give
                // 2n bytes.
                result = new ByteConverter { DefaultByteOrder = ByteOrder.BigEndian }.GetByteArray(registers);
            }
            return result;
        }

        /// <summary>
        /// Returns the converted byte array to a PLC register value.
        /// </summary>
        /// <param name="byteArray"></param>
        /// <returns></returns>
        public static IEnumerable<UInt16> ConvertByteArrayToRegisters(byte[] byteArray)
        {
            // A null input returns an empty list, not null.
            List<UInt16> result = new List<ushort>();
            if (byteArray != null)
            {
                // Does the byte array need padding?
                if (byteArray.Length % sizeof(UInt16) != 0)
                {
                    // Pad with nulls
                    byte[] temp = ByteConverter.CreateArray(Convert.ToByte(ByteConverter.NULL_CHAR), byteArray.Length + 1);
                    // Copy the data.
                    byteArray.CopyTo(temp, 0);
                    // Use the new array.
                    byteArray = temp;
                }
                // A fresh converter is built here, so any DefaultByteOrder set on another instance
                // has no effect on this decode.
                ByteConverter converter = new ByteConverter { DefaultByteOrder = ByteOrder.BigEndian };
                result.AddRange(converter.ToUInt16Array(byteArray));
            }
            return result;
        }

        #region Array Swapping

        /// <summary>
        /// Swaps structType-sized structures inside groupType-sized groups, with both widths taken
        /// from TypeCodeMap. Example: structType Int16 (2 bytes) and groupType Int32 (4 bytes) give
        /// groupSize 2, so a b c d e f g h becomes c d a b g h e f.
        /// </summary>
        public static byte[] Swap(byte[] value, TypeCode structType, TypeCode groupType)
        {
            // Validate the type parameters.
            if (!Enum.IsDefined(typeof(TypeCode), structType))
            {
                throw new ArgumentException("invalid struct specified");
            }
            // Enum.IsDefined only proves the value is a TypeCode; types with no entry in the map,
            // such as String or Object, are rejected here.
            if (!ByteConverter.TypeCodeMap.ContainsKey(structType))
            {
                throw new ArgumentException("unsupported struct specified");
            }
            if (!Enum.IsDefined(typeof(TypeCode), groupType))
            {
                throw new ArgumentException("invalid group specified");
            }
            if (!ByteConverter.TypeCodeMap.ContainsKey(groupType))
            {
                throw new ArgumentException("unsupported group specified");
            }
            int structSize = ByteConverter.TypeCodeMap[structType];
            int groupTypeSize = ByteConverter.TypeCodeMap[groupType];
            // The group must hold a whole number of structures. Example: Int32 inside Int16 is
            // rejected, and so is Decimal (16) inside Int64 (8), because the group is smaller than
            // the struct.
            if ((groupTypeSize < structSize) || (groupTypeSize % structSize != 0))
            {
                throw new ArgumentException(groupType.ToString() + " must be a proportion of " + structType.ToString());
            }
            // Example: struct Int16 (2) inside group Int64 (8) gives groupSize 4.
            int groupSize = groupTypeSize / structSize;
            // Perform the 2-level swapping.
            return Swap(value, structSize, groupSize);
        }

        /// <summary>
        /// Reverses the order of structType-sized structures across the whole array. The array
        /// length must be a multiple of that width.
        /// </summary>
        public static byte[] Swap(byte[] value, TypeCode structType)
        {
            // Validate the type parameters.
            if (!Enum.IsDefined(typeof(TypeCode), structType))
            {
                throw new ArgumentException("invalid struct specified");
            }
            if (!ByteConverter.TypeCodeMap.ContainsKey(structType))
            {
                throw new ArgumentException("unsupported struct specified");
            }
            int structSize = ByteConverter.TypeCodeMap[structType];
            // Perform the single level swapping.
            return Swap(value, structSize);
        }

        /// <summary>
        /// Treats the whole array as a single group, so the order of all structures is reversed end
        /// to end. Example: structSize 2, input a b c d e f gives e f c d a b. With structSize 1
        /// this is a plain byte reversal.
        /// </summary>
        public static byte[] Swap(byte[] value, int structSize)
        {
            if (value != null)
            {
                int valueLength = value.Length;
                // Validate the parameters.
                if ((structSize < 1) || (valueLength % structSize != 0))
                {
                    throw new System.IndexOutOfRangeException("struct size must be at least 1 and the array must be a proportion of the struct size; "
                        + "array size = " + valueLength.ToString() + ", struct size = " + structSize.ToString());
                }
                // One group spans the whole array, so the later group-size check always passes
                // once the struct check has passed.
                int groupSize = value.Length / structSize;
                // Perform the 2-level swapping.
                return Swap(value, structSize, groupSize);
            }
            return null;
        }

        /// <summary>
        /// Reverses the order of the structSize-byte structures inside each block of groupSize
        /// structures, keeping the bytes within each structure in place. The array length must be a
        /// multiple of both structSize and structSize * groupSize, otherwise
        /// IndexOutOfRangeException is thrown. A null array returns null. Example: structSize 2,
        /// groupSize 2, input a b c d gives c d a b; input a b c d e f g h gives c d a b g h e f.
        /// </summary>
        public static byte[] Swap(byte[] value, int structSize, int groupSize)
        {
            // Is the value defined?
            if (value != null)
            {
                // Prepare the required parameters.
                int valueLength = value.Length;
                // Byte width of one whole group; the array is processed in blocks of this size, so
                // it must divide the array length evenly.
                int groupTypeSize = groupSize * structSize;

                // Validate the input parameters.
                if ((structSize < 1) || (valueLength % structSize != 0))
                {
                    throw new System.IndexOutOfRangeException("struct size must be at least 1 and the array must be a proportion of the struct size; "
                        + "array size = " + valueLength.ToString() + ", struct size = " + structSize.ToString());
                }
                // Checked after the struct check, so a bad structSize is reported before the group
                // size is looked at.
                if ((groupSize < 1) || (valueLength % groupTypeSize != 0))
                {
                    throw new System.IndexOutOfRangeException("group size must be at least 1 and the array must be a proportion of the product of the struct size and group size; "
                        + "array size = " + valueLength.ToString() + ", struct size = " + structSize.ToString() + ", group size = " + groupSize.ToString());
                }

                // Prepare the temporary variables.
                int structTempInx = -1;
                int groupTempInx = -1;
                int tempInx2 = -1;
                int destinationInx2 = -1;
                int destinationInx1 = -1;
                // The output is a new array, so the input is never changed and every slot is
                // written exactly once.
                byte[] result = new byte[valueLength];
                // Perform the byte swapping.
                for (
                        int valueInx = 0;
                        valueInx < valueLength;
                        ++valueInx
                        )
                {
                    // Second level swapping preparation, swapping structures that are type T byte arrays.
                    // Use the modulus to get the index within the structure.
                    structTempInx = valueInx % structSize;
                    // Use the modulus along with the proportion (division) to get the structure index within the group.
                    groupTempInx = valueInx % groupTypeSize / structSize;
                    // Prepare a temporary group index that has been aligned with the group size, i.e., its value is always a multiple of the group size.
                    tempInx2 = valueInx / groupTypeSize * groupTypeSize;
                    // Use the relationship of the group size along with its index and the structure size to determine the new arrangement index within the group.
                    // That is, we need to reverse (mirror) the order of the structures within the group.
                    destinationInx2 = (groupSize - 1 - groupTempInx) * structSize;
                    // Re-calculate the new index within the group, add the structure index within the (re-arranged) group back.
                    destinationInx1 = structTempInx;
                    // Now we put everything together to determine the final, total re-arranged index for the sub structure.
                    destinationInx1 = tempInx2 + destinationInx2 + destinationInx1;
                    // Each source byte moves to: start of its block + mirrored struct slot + its
                    // offset within the struct. Example: structSize 2, groupSize 2, valueInx 1
                    // gives 0 + (2 - 1 - 0) * 2 + 1 = 3.
                    result[destinationInx1] = value[valueInx];
                }
                return result;
            }
            return null;
        }

        #endregion Array Swapping

        #endregion Public Static Methods

        #region Public Value Retrieval

        #region Conversions to byte Array

        /// <summary>
        /// Encodes as byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public byte[] GetByteArray(IEnumerable<bool> value)
        {
            // A null sequence returns null, while an empty sequence returns an empty array.
            if (value != null)
            {
                // Create a list of the byte array results.
                List<byte> result = new List<byte>();
                // Convert the array to a list of byte arrays.
                foreach (bool item in value)
                {
                    result.AddRange(GetBytes(item));
                }
                // Convert the list to a byte array.
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Encodes as byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public byte[] GetByteArray(IEnumerable<byte> value)
        {
            if (value != null)
            {
                // Create a list of the byte array results.
                List<byte> result = new List<byte>();
                // Convert the array to a list of byte arrays.
                foreach (byte item in value)
                {
                    result.AddRange(GetBytes(item));
                }
                // Convert the list to a byte array.
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Encodes as byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public byte[] GetByteArray(IEnumerable<sbyte> value)
        {
            if (value != null)
            {
                // Create a list of the byte array results.
                List<byte> result = new List<byte>();
                // Convert the array to a list of byte arrays.
                foreach (sbyte item in value)
                {
                    result.AddRange(GetBytes(item));
                }
                // Convert the list to a byte array.
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Encodes as byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public byte[] GetByteArray(IEnumerable<UInt16> value, ByteOrder order)
        {
            // Each value contributes its own fixed-width bytes in sequence order. Example: two
            // UInt16 values give 4 bytes.
            if (value != null)
            {
                // Create a list of the byte array results.
                List<byte> result = new List<byte>();
                // Convert the array to a list of byte arrays.
                foreach (UInt16 item in value)
                {
                    result.AddRange(GetBytes(item, order));
                }
                // Convert the list to a byte array.
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Encodes as byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public byte[] GetByteArray(IEnumerable<Int16> value, ByteOrder order)
        {
            if (value != null)
            {
                // Create a list of the byte array results.
                List<byte> result = new List<byte>();
                // Convert the array to a list of byte arrays.
                foreach (Int16 item in value)
                {
                    result.AddRange(GetBytes(item, order));
                }
                // Convert the list to a byte array.
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Encodes as byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public byte[] GetByteArray(IEnumerable<UInt32> value, ByteOrder order)
        {
            if (value != null)
            {
                // Create a list of the byte array results.
                List<byte> result = new List<byte>();
                // Convert the array to a list of byte arrays.
                foreach (UInt32 item in value)
                {
                    result.AddRange(GetBytes(item, order));
                }
                // Convert the list to a byte array.
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Encodes as byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public byte[] GetByteArray(IEnumerable<Int32> value, ByteOrder order)
        {
            if (value != null)
            {
                // Create a list of the byte array results.
                List<byte> result = new List<byte>();
                // Convert the array to a list of byte arrays.
                foreach (Int32 item in value)
                {
                    result.AddRange(GetBytes(item, order));
                }
                // Convert the list to a byte array.
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Encodes as byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public byte[] GetByteArray(IEnumerable<UInt64> value, ByteOrder order)
        {
            if (value != null)
            {
                // Create a list of the byte array results.
                List<byte> result = new List<byte>();
                // Convert the array to a list of byte arrays.
                foreach (UInt64 item in value)
                {
                    result.AddRange(GetBytes(item, order));
                }
                // Convert the list to a byte array.
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Encodes as byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public byte[] GetByteArray(IEnumerable<Int64> value, ByteOrder order)
        {
            if (value != null)
            {
                // Create a list of the byte array results.
                List<byte> result = new List<byte>();
                // Convert the array to a list of byte arrays.
                foreach (Int64 item in value)
                {
                    result.AddRange(GetBytes(item, order));
                }
                // Convert the list to a byte array.
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Encodes as byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public byte[] GetByteArray(IEnumerable<Single> value, ByteOrder order)
        {
            if (value != null)
            {
                // Create a list of the byte array results.
                List<byte> result = new List<byte>();
                // Convert the array to a list of byte arrays.
                foreach (Single item in value)
                {
                    result.AddRange(GetBytes((Single)item, order));
                }
                // Convert the list to a byte array.
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Encodes as byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public byte[] GetByteArray(IEnumerable<Double> value, ByteOrder order)
        {
            if (value != null)
            {
                // Create a list of the byte array results.
                List<byte> result = new List<byte>();
                // Convert the array to a list of byte arrays.
                foreach (Double item in value)
                {
                    result.AddRange(GetBytes((Double)item, order));
                }
                // Convert the list to a byte array.
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Encodes as byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public byte[] GetByteArray(IEnumerable<Char> value, ByteOrder order)
        {
            if (value != null)
            {
                // Create a list of the byte array results.
                List<byte> result = new List<byte>();
                // Convert the array to a list of byte arrays.
                foreach (Char item in value)
                {
                    result.AddRange(GetBytes(item, order));
                }
                // Convert the list to a byte array.
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Encodes as byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public byte[] GetByteArray(IEnumerable<Decimal> value, ByteOrder order)
        {
            // Each decimal adds 16 bytes.
            if (value != null)
            {
                // Create a list of the byte array results.
                List<byte> result = new List<byte>();
                // Convert the array to a list of byte arrays.
                foreach (Decimal item in value)
                {
                    result.AddRange(GetBytes(item, order));
                }
                // Convert the list to a byte array.
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Encodes as byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public byte[] GetByteArray(IEnumerable<UInt16> value)
        {
            return GetByteArray(value, DefaultByteOrder);
        }

        /// <summary>
        /// Encodes as byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public byte[] GetByteArray(IEnumerable<Int16> value)
        {
            return GetByteArray(value, DefaultByteOrder);
        }

        /// <summary>
        /// Encodes as byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public byte[] GetByteArray(IEnumerable<UInt32> value)
        {
            return GetByteArray(value, DefaultByteOrder);
        }

        /// <summary>
        /// Encodes as byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public byte[] GetByteArray(IEnumerable<Int32> value)
        {
            return GetByteArray(value, DefaultByteOrder);
        }

        /// <summary>
        /// Encodes as byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public byte[] GetByteArray(IEnumerable<UInt64> value)
        {
            return GetByteArray(value, DefaultByteOrder);
        }

        /// <summary>
        /// Encodes as byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public byte[] GetByteArray(IEnumerable<Int64> value)
        {
            return GetByteArray(value, DefaultByteOrder);
        }

        /// <summary>
        /// Encodes as byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public byte[] GetByteArray(IEnumerable<Single> value)
        {
            return GetByteArray(value, DefaultByteOrder);
        }

        /// <summary>
        /// Encodes as byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public byte[] GetByteArray(IEnumerable<Double> value)
        {
            return GetByteArray(value, DefaultByteOrder);
        }

        /// <summary>
        /// Encodes as byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public byte[] GetByteArray(IEnumerable<Char> value)
        {
            return GetByteArray(value, DefaultByteOrder);
        }

        /// <summary>
        /// Encodes as byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public byte[] GetByteArray(IEnumerable<Decimal> value)
        {
            return GetByteArray(value, DefaultByteOrder);
        }

        #endregion Conversions to byte Array

        #region Conversions from byte Array

        /// <summary>
        /// Decodes from byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool[] ToBooleanArray(IEnumerable<byte> value)
        {
            if (value != null)
            {
                // Create a list of the type array results.
                List<bool> result = new List<bool>();
                // Convert the array to a list of the target type.
                foreach (byte item in value)
                {
                    // Each byte becomes one bool: 0 gives false and any other value gives true.
                    result.Add(ToBoolean(GetBytes(item), 0));
                }
                // Convert the list to an array of the target type.
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Decodes from byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public byte[] ToByteArray(IEnumerable<byte> value)
        {
            if (value != null)
            {
                // A byte[] input is returned as the same instance, not a copy; the decoders below
                // index it directly, and writes to the result reach the caller's array.
                if (value is byte[])
                {
                    return (byte[])(Object)value;
                }
                // Create a list of the type array results.
                List<byte> result = new List<byte>();
                // Convert the array to a list of the target type.
                foreach (byte item in value)
                {
                    result.Add(item);
                }
                // Convert the list to an array of the target type.
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Decodes from byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public sbyte[] ToSByteArray(IEnumerable<byte> value)
        {
            if (value != null)
            {
                // Create a list of the type array results.
                List<sbyte> result = new List<sbyte>();
                // Convert the array to a list of the target type.
                foreach (byte item in value)
                {
                    // Reinterprets each byte as signed. Example: 0xff gives -1.
                    result.Add(ToSByte(GetBytes(item), 0));
                }
                // Convert the list to an array of the target type.
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Decodes from byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public UInt16[] ToUInt16Array(IEnumerable<byte> value, ByteOrder order)
        {
            // A null input returns null, while an empty input returns an empty array.
            if (value != null)
            {
                // Create a list of the type array results.
                List<UInt16> result = new List<UInt16>();
                // Convert the array to a list of the target type.
                byte[] byteArray = ToByteArray(value);
                // Steps two bytes at a time. An odd trailing byte leaves too few bytes for one
                // value, and the conversion throws instead of returning a partial value.
                for (
                        int index = 0;
                        index < byteArray.Length;
                        index += TypeCodeMap[TypeCode.UInt16]
                        )
                {
                    result.Add(ToUInt16(byteArray, index, order));
                }
                // Convert the list to an array of the target type.
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Decodes from byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public Int16[] ToInt16Array(IEnumerable<byte> value, ByteOrder order)
        {
            if (value != null)
            {
                // Create a list of the type array results.
                List<Int16> result = new List<Int16>();
                // Convert the array to a list of the target type.
                byte[] byteArray = ToByteArray(value);
                // Steps two bytes at a time; a trailing odd byte makes the conversion throw.
                for (
                        int index = 0;
                        index < byteArray.Length;
                        index += TypeCodeMap[TypeCode.Int16]
                        )
                {
                    result.Add(ToInt16(byteArray, index, order));
                }
                // Convert the list to an array of the target type.
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Decodes from byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public UInt32[] ToUInt32Array(IEnumerable<byte> value, ByteOrder order)
        {
            if (value != null)
            {
                // Create a list of the type array results.
                List<UInt32> result = new List<UInt32>();
                // Convert the array to a list of the target type.
                byte[] byteArray = ToByteArray(value);
                // Steps four bytes at a time; a length that is not a multiple of 4 makes the last
                // conversion throw.
                for (
                        int index = 0;
                        index < byteArray.Length;
                        index += TypeCodeMap[TypeCode.UInt32]
                        )
                {
                    result.Add(ToUInt32(byteArray, index, order));
                }
                // Convert the list to an array of the target type.
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Decodes from byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public Int32[] ToInt32Array(IEnumerable<byte> value, ByteOrder order)
        {
            if (value != null)
            {
                // Create a list of the type array results.
                List<Int32> result = new List<Int32>();
                // Convert the array to a list of the target type.
                byte[] byteArray = ToByteArray(value);
                // Steps four bytes at a time; a length that is not a multiple of 4 makes the last
                // conversion throw.
                for (
                        int index = 0;
                        index < byteArray.Length;
                        index += TypeCodeMap[TypeCode.Int32]
                        )
                {
                    result.Add(ToInt32(byteArray, index, order));
                }
                // Convert the list to an array of the target type.
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Decodes from byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public UInt64[] ToUInt64Array(IEnumerable<byte> value, ByteOrder order)
        {
            if (value != null)
            {
                // Create a list of the type array results.
                List<UInt64> result = new List<UInt64>();
                // Convert the array to a list of the target type.
                byte[] byteArray = ToByteArray(value);
                // Steps eight bytes at a time; a length that is not a multiple of 8 makes the last
                // conversion throw.
                for (
                        int index = 0;
                        index < byteArray.Length;
                        index += TypeCodeMap[TypeCode.UInt64]
                        )
                {
                    result.Add(ToUInt64(byteArray, index, order));
                }
                // Convert the list to an array of the target type.
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Decodes from byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public Int64[] ToInt64Array(IEnumerable<byte> value, ByteOrder order)
        {
            if (value != null)
            {
                // Create a list of the type array results.
                List<Int64> result = new List<Int64>();
                // Convert the array to a list of the target type.
                byte[] byteArray = ToByteArray(value);
                // Steps eight bytes at a time; a length that is not a multiple of 8 makes the last
                // conversion throw.
                for (
                        int index = 0;
                        index < byteArray.Length;
                        index += TypeCodeMap[TypeCode.Int64]
                        )
                {
                    result.Add(ToInt64(byteArray, index, order));
                }
                // Convert the list to an array of the target type.
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Decodes from byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public Single[] ToSingleArray(IEnumerable<byte> value, ByteOrder order)
        {
            if (value != null)
            {
                // Create a list of the type array results.
                List<Single> result = new List<Single>();
                // Convert the array to a list of the target type.
                byte[] byteArray = ToByteArray(value);
                // Steps four bytes at a time; a length that is not a multiple of 4 makes the last
                // conversion throw.
                for (
                        int index = 0;
                        index < byteArray.Length;
                        index += TypeCodeMap[TypeCode.Single]
                        )
                {
                    result.Add(ToSingle(byteArray, index, order));
                }
                // Convert the list to an array of the target type.
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Decodes from byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public Double[] ToDoubleArray(IEnumerable<byte> value, ByteOrder order)
        {
            if (value != null)
            {
                // Create a list of the type array results.
                List<Double> result = new List<Double>();
                // Convert the array to a list of the target type.
                byte[] byteArray = ToByteArray(value);
                // Steps eight bytes at a time; a length that is not a multiple of 8 makes the last
                // conversion throw.
                for (
                        int index = 0;
                        index < byteArray.Length;
                        index += TypeCodeMap[TypeCode.Double]
                        )
                {
                    result.Add(ToDouble(byteArray, index, order));
                }
                // Convert the list to an array of the target type.
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Decodes from byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public Char[] ToCharArray(IEnumerable<byte> value, ByteOrder order)
        {
            if (value != null)
            {
                // Create a list of the type array results.
                List<Char> result = new List<Char>();
                // Convert the array to a list of the target type.
                byte[] byteArray = ToByteArray(value);
                // Steps two bytes per UTF-16 code unit. This is not a text decoding, so one-byte
                // character data reads two bytes as one char.
                for (
                        int index = 0;
                        index < byteArray.Length;
                        index += TypeCodeMap[TypeCode.Char]
                        )
                {
                    result.Add(ToChar(byteArray, index, order));
                }
                // Convert the list to an array of the target type.
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Decodes from byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public Decimal[] ToDecimalArray(IEnumerable<byte> value, ByteOrder order)
        {
            if (value != null)
            {
                // Create a list of the type array results.
                List<Decimal> result = new List<Decimal>();
                // Convert the array to a list of the target type.
                byte[] byteArray = ToByteArray(value);
                // Steps sixteen bytes at a time, one decimal each.
                for (
                        int index = 0;
                        index < byteArray.Length;
                        index += TypeCodeMap[TypeCode.Decimal]
                        )
                {
                    result.Add(ToDecimal(byteArray, index, order));
                }
                // Convert the list to an array of the target type.
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Decodes from byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public UInt16[] ToUInt16Array(IEnumerable<byte> value)
        {
            return ToUInt16Array(value, DefaultByteOrder);
        }

        /// <summary>
        /// Decodes from byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public Int16[] ToInt16Array(IEnumerable<byte> value)
        {
            return ToInt16Array(value, DefaultByteOrder);
        }

        /// <summary>
        /// Decodes from byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public UInt32[] ToUInt32Array(IEnumerable<byte> value)
        {
            return ToUInt32Array(value, DefaultByteOrder);
        }

        /// <summary>
        /// Decodes from byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public Int32[] ToInt32Array(IEnumerable<byte> value)
        {
            return ToInt32Array(value, DefaultByteOrder);
        }

        /// <summary>
        /// Decodes from byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public UInt64[] ToUInt64Array(IEnumerable<byte> value)
        {
            return ToUInt64Array(value, DefaultByteOrder);
        }

        /// <summary>
        /// Decodes from byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public Int64[] ToInt64Array(IEnumerable<byte> value)
        {
            return ToInt64Array(value, DefaultByteOrder);
        }

        /// <summary>
        /// Decodes from byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public Single[] ToSingleArray(IEnumerable<byte> value)
        {
            return ToSingleArray(value, DefaultByteOrder);
        }

        /// <summary>
        /// Decodes from byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public Double[] ToDoubleArray(IEnumerable<byte> value)
        {
            return ToDoubleArray(value, DefaultByteOrder);
        }

        /// <summary>
        /// Decodes from byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public Char[] ToCharArray(IEnumerable<byte> value)
        {
            return ToCharArray(value, DefaultByteOrder);
        }

        /// <summary>
        /// Decodes from byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public Decimal[] ToDecimalArray(IEnumerable<byte> value)
        {
            return ToDecimalArray(value, DefaultByteOrder);
        }

        #endregion Conversions from byte Array

        #region Conversions to byte Array

        /// <summary>
        /// Encodes as byte using architecture byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public byte[] GetBytes(bool value)
        {
            // A bool is always one byte, 1 or 0, so the byte order does not matter.
            return BitConverter.GetBytes(value);
        }

        /// <summary>
        /// Encodes as byte using architecture byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public byte[] GetBytes(byte value)
        {
            return new byte[] { value };
        }

        /// <summary>
        /// Encodes as byte using architecture byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public byte[] GetBytes(sbyte value)
        {
            // Keeps the bit pattern. Example: -1 becomes 0xff.
            return new byte[] { (byte)value };
        }

        /// <summary>
        /// Encodes as byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public byte[] GetBytes(UInt16 value, ByteOrder order)
        {
            // BitConverter produces bytes in machine order; they are reversed only when the
            // requested order differs from SystemByteOrder. Example: 0x1234 with BigEndian on a
            // little-endian machine gives 12 34.
            return ToSystemByteOrder(BitConverter.GetBytes(value), order);
        }

        /// <summary>
        /// Encodes as byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public byte[] GetBytes(Int16 value, ByteOrder order)
        {
            return ToSystemByteOrder(BitConverter.GetBytes(value), order);
        }

        /// <summary>
        /// Encodes as byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public byte[] GetBytes(UInt32 value, ByteOrder order)
        {
            return ToSystemByteOrder(BitConverter.GetBytes(value), order);
        }

        /// <summary>
        /// Encodes as byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public byte[] GetBytes(Int32 value, ByteOrder order)
        {
            return ToSystemByteOrder(BitConverter.GetBytes(value), order);
        }

        /// <summary>
        /// Encodes as byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public byte[] GetBytes(UInt64 value, ByteOrder order)
        {
            return ToSystemByteOrder(BitConverter.GetBytes(value), order);
        }

        /// <summary>
        /// Encodes as byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public byte[] GetBytes(Int64 value, ByteOrder order)
        {
            return ToSystemByteOrder(BitConverter.GetBytes(value), order);
        }

        /// <summary>
        /// Encodes as byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public byte[] GetBytes(Single value, ByteOrder order)
        {
            // The float's bit pattern is reordered as one 4-byte unit, so the 16-bit halves are
            // not swapped separately; Swap is available for that case.
            return ToSystemByteOrder(BitConverter.GetBytes((Single)value), order);
        }

        /// <summary>
        /// Encodes as byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public byte[] GetBytes(Double value, ByteOrder order)
        {
            // The double's bit pattern is reordered as one 8-byte unit.
            return ToSystemByteOrder(BitConverter.GetBytes((Double)value), order);
        }

        /// <summary>
        /// Encodes as byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public byte[] GetBytes(Char value, ByteOrder order)
        {
            // A char is encoded as its 2-byte UTF-16 code unit.
            return ToSystemByteOrder(BitConverter.GetBytes(value), order);
        }

        /// <summary>
        /// Encodes as byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public byte[] GetBytes(Decimal value, ByteOrder order)
        {
            // BinaryWriter writes a decimal as its fixed 16-byte form, and the using blocks
            // release the stream and writer after the bytes are copied out.
            byte[] result = null;
            using (MemoryStream stream = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    writer.Write(value);
                    result = stream.ToArray();
                }
            }
            // The whole 16-byte block is reversed as one unit when the order differs from the
            // system order, and ToDecimal reverses it back the same way.
            return ToSystemByteOrder(result, order);
        }

        /// <summary>
        /// Encodes as byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public byte[] GetBytes(UInt16 value)
        {
            return GetBytes(value, DefaultByteOrder);
        }

        /// <summary>
        /// Encodes as byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public byte[] GetBytes(Int16 value)
        {
            return GetBytes(value, DefaultByteOrder);
        }

        /// <summary>
        /// Encodes as byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public byte[] GetBytes(UInt32 value)
        {
            return GetBytes(value, DefaultByteOrder);
        }

        /// <summary>
        /// Encodes as byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public byte[] GetBytes(Int32 value)
        {
            return GetBytes(value, DefaultByteOrder);
        }

        /// <summary>
        /// Encodes as byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public byte[] GetBytes(UInt64 value)
        {
            return GetBytes(value, DefaultByteOrder);
        }

        /// <summary>
        /// Encodes as byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public byte[] GetBytes(Int64 value)
        {
            return GetBytes(value, DefaultByteOrder);
        }

        /// <summary>
        /// Encodes as byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public byte[] GetBytes(Single value)
        {
            return GetBytes(value, DefaultByteOrder);
        }

        /// <summary>
        /// Encodes as byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public byte[] GetBytes(Double value)
        {
            return GetBytes(value, DefaultByteOrder);
        }

        /// <summary>
        /// Encodes as byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public byte[] GetBytes(Char value)
        {
            return GetBytes(value, DefaultByteOrder);
        }

        /// <summary>
        /// Encodes as byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public byte[] GetBytes(Decimal value)
        {
            return GetBytes(value, DefaultByteOrder);
        }

        #endregion Conversions to byte Array

        #region Conversions from byte Array

        /// <summary>
        /// Decodes from byte array using the architecture byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="startIndex"></param>
        /// <returns></returns>
        public bool ToBoolean(byte[] value, int startIndex)
        {
            // Any nonzero byte at startIndex reads as true.
            return BitConverter.ToBoolean(value, startIndex);
        }

        /// <summary>
        /// Decodes from byte array using the architecture byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="startIndex"></param>
        /// <returns></returns>
        public byte ToByte(byte[] value, int startIndex)
        {
            // Throws IndexOutOfRangeException when startIndex is outside the array.
            return value[startIndex];
        }

        /// <summary>
        /// Decodes from byte array using the architecture byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="startIndex"></param>
        /// <returns></returns>
        public sbyte ToSByte(byte[] value, int startIndex)
        {
            return (sbyte)value[startIndex];
        }

        /// <summary>
        /// Decodes from byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="startIndex"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public UInt16 ToUInt16(byte[] value, int startIndex, ByteOrder order)
        {
            if (DefaultByteOrder == GetByteOrder(order, TypeCodeMap[TypeCode.UInt16]))
            {
                return BitConverter.ToUInt16(value, startIndex);
            }
            else
            {
                // Copies the two bytes at startIndex, reverses them and decodes the copy, so the
                // source array is never changed.
                return BitConverter.ToUInt16(Reverse(SubSet(value, startIndex, TypeCodeMap[TypeCode.UInt16])), 0);
            }
        }

        /// <summary>
        /// Decodes from byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="startIndex"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public Int16 ToInt16(byte[] value, int startIndex, ByteOrder order)
        {
            if (DefaultByteOrder == GetByteOrder(order, TypeCodeMap[TypeCode.Int16]))
            {
                return BitConverter.ToInt16(value, startIndex);
            }
            else
            {
                return BitConverter.ToInt16(Reverse(SubSet(value, startIndex, TypeCodeMap[TypeCode.Int16])), 0);
            }
        }

        /// <summary>
        /// Decodes from byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="startIndex"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public UInt32 ToUInt32(byte[] value, int startIndex, ByteOrder order)
        {
            if (DefaultByteOrder == GetByteOrder(order, TypeCodeMap[TypeCode.UInt32]))
            {
                return BitConverter.ToUInt32(value, startIndex);
            }
            else
            {
                return BitConverter.ToUInt32(Reverse(SubSet(value, startIndex, TypeCodeMap[TypeCode.UInt32])), 0);
            }
        }

        /// <summary>
        /// Decodes from byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="startIndex"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public Int32 ToInt32(byte[] value, int startIndex, ByteOrder order)
        {
            if (DefaultByteOrder == GetByteOrder(order, TypeCodeMap[TypeCode.Int32]))
            {
                return BitConverter.ToInt32(value, startIndex);
            }
            else
            {
                return BitConverter.ToInt32(Reverse(SubSet(value, startIndex, TypeCodeMap[TypeCode.Int32])), 0);
            }
        }

        /// <summary>
        /// Decodes from byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="startIndex"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public UInt64 ToUInt64(byte[] value, int startIndex, ByteOrder order)
        {
            if (DefaultByteOrder == GetByteOrder(order, TypeCodeMap[TypeCode.UInt64]))
            {
                return BitConverter.ToUInt64(value, startIndex);
            }
            else
            {
                return BitConverter.ToUInt64(Reverse(SubSet(value, startIndex, TypeCodeMap[TypeCode.UInt64])), 0);
            }
        }

        /// <summary>
        /// Decodes from byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="startIndex"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public Int64 ToInt64(byte[] value, int startIndex, ByteOrder order)
        {
            if (DefaultByteOrder == GetByteOrder(order, TypeCodeMap[TypeCode.Int64]))
            {
                return BitConverter.ToInt64(value, startIndex);
            }
            else
            {
                return BitConverter.ToInt64(Reverse(SubSet(value, startIndex, TypeCodeMap[TypeCode.Int64])), 0);
            }
        }

        /// <summary>
        /// Decodes from byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="startIndex"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public Single ToSingle(byte[] value, int startIndex, ByteOrder order)
        {
            if (DefaultByteOrder == GetByteOrder(order, TypeCodeMap[TypeCode.Single]))
            {
                return BitConverter.ToSingle(value, startIndex);
            }
            else
            {
                return BitConverter.ToSingle(Reverse(SubSet(value, startIndex, TypeCodeMap[TypeCode.Single])), 0);
            }
        }

        /// <summary>
        /// Decodes from byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="startIndex"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public Double ToDouble(byte[] value, int startIndex, ByteOrder order)
        {
            if (DefaultByteOrder == GetByteOrder(order, TypeCodeMap[TypeCode.Double]))
            {
                return BitConverter.ToDouble(value, startIndex);
            }
            else
            {
                return BitConverter.ToDouble(Reverse(SubSet(value, startIndex, TypeCodeMap[TypeCode.Double])), 0);
            }
        }

        /// <summary>
        /// Decodes from byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="startIndex"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public Char ToChar(byte[] value, int startIndex, ByteOrder order)
        {
            if (DefaultByteOrder == GetByteOrder(order, TypeCodeMap[TypeCode.Char]))
            {
                return BitConverter.ToChar(value, startIndex);
            }
            else
            {
                return BitConverter.ToChar(Reverse(SubSet(value, startIndex, TypeCodeMap[TypeCode.Char])), 0);
            }
        }

        /// <summary>
        /// Decodes from byte array using the byte order supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="startIndex"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public Decimal ToDecimal(byte[] value, int startIndex, ByteOrder order)
        {
            // Takes exactly 16 bytes from startIndex, brings them back to system order and reads
            // them with BinaryReader. The reversal must match GetBytes(Decimal) for the value to
            // round-trip.
            using (MemoryStream stream = new MemoryStream(ToSystemByteOrder(SubSet(value, startIndex, TypeCodeMap[TypeCode.Decimal]), order)))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    // Reads the decimal while both using blocks are still open, before the reader
                    // and stream are disposed.
                    return reader.ReadDecimal();
                }
            }
        }

        /// <summary>
        /// Decodes from byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="startIndex"></param>
        /// <returns></returns>
        public UInt16 ToUInt16(byte[] value, int startIndex)
        {
            return ToUInt16(value, startIndex, DefaultByteOrder);
        }

        /// <summary>
        /// Decodes from byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="startIndex"></param>
        /// <returns></returns>
        public Int16 ToInt16(byte[] value, int startIndex)
        {
            return ToInt16(value, startIndex, DefaultByteOrder);
        }

        /// <summary>
        /// Decodes from byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="startIndex"></param>
        /// <returns></returns>
        public UInt32 ToUInt32(byte[] value, int startIndex)
        {
            return ToUInt32(value, startIndex, DefaultByteOrder);
        }

        /// <summary>
        /// Decodes from byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="startIndex"></param>
        /// <returns></returns>
        public Int32 ToInt32(byte[] value, int startIndex)
        {
            return ToInt32(value, startIndex, DefaultByteOrder);
        }

        /// <summary>
        /// Decodes from byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="startIndex"></param>
        /// <returns></returns>
        public UInt64 ToUInt64(byte[] value, int startIndex)
        {
            return ToUInt64(value, startIndex, DefaultByteOrder);
        }

        /// <summary>
        /// Decodes from byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="startIndex"></param>
        /// <returns></returns>
        public Int64 ToInt64(byte[] value, int startIndex)
        {
            return ToInt64(value, startIndex, DefaultByteOrder);
        }

        /// <summary>
        /// Decodes from byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="startIndex"></param>
        /// <returns></returns>
        public Single ToSingle(byte[] value, int startIndex)
        {
            return ToSingle(value, startIndex, DefaultByteOrder);
        }

        /// <summary>
        /// Decodes from byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="startIndex"></param>
        /// <returns></returns>
        public Double ToDouble(byte[] value, int startIndex)
        {
            return ToDouble(value, startIndex, DefaultByteOrder);
        }

        /// <summary>
        /// Decodes from byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="startIndex"></param>
        /// <returns></returns>
        public Char ToChar(byte[] value, int startIndex)
        {
            return ToChar(value, startIndex, DefaultByteOrder);
        }

        /// <summary>
        /// Decodes from byte array using the current default byte order.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="startIndex"></param>
        /// <returns></returns>
        public Decimal ToDecimal(byte[] value, int startIndex)
        {
            return ToDecimal(value, startIndex, DefaultByteOrder);
        }

        #endregion Conversions from byte Array

        #endregion Public Value Retrieval
    }
}
