using System;
using Cynerix.MultilabGlobal.Service.General.Result;

namespace Cynerix.MultilabGlobal.Telegrams
{
    /// <summary>
    /// Writes a number as binary of a fixed size, high byte first or low byte first. An unknown
    /// value fills the field with UnknownByte; an error, or a whole number out of range, with
    /// ErrorByte.
    /// </summary>
    [Serializable]
    [SupportedType(typeof(double))]
    [SupportedType(typeof(float))]
    [SupportedType(typeof(int))]
    [SupportedType(typeof(long))]
    [SupportedType(typeof(byte))]
    [SupportedType(typeof(ResultBase))]
    public abstract class NumberBinary : FormatBase
    {
        protected NumberBinary()
        {
            Endianness = Endianness.HighByteFirst;
            ErrorByte = 0xFF;
            UnknownByte = 0x00;
        }

        public Endianness Endianness { get; set; }
        public byte ErrorByte { get; set; }
        public byte UnknownByte { get; set; }

        protected abstract int Size { get; }

        /// <summary>
        /// The value's bytes in the machine's order, or null when it does not fit.
        /// </summary>
        protected abstract byte[] ToBytes(double value);

        /// <summary>
        /// Steps: read the value, convert it, fill the field when that fails, then put the bytes in
        /// the wanted order. A filled field is returned before the reorder because all its bytes
        /// are equal.
        /// </summary>
        public override byte[] GetBytes(object value)
        {
            double number;
            var kind = FormatValue.Read(value, out number);
            // Only a number is converted. An unknown value gets UnknownByte below, and every other
            // kind gets ErrorByte.
            byte[] bytes = kind == FormatValue.Kind.Number ? ToBytes(number) : null;
            if (bytes == null)
            {
                bytes = new byte[Size];
                for (int i = 0; i < bytes.Length; i++)
                {
                    bytes[i] = kind == FormatValue.Kind.Unknown ? UnknownByte : ErrorByte;
                }
                return bytes;
            }
            // BitConverter gives the machine's order. Reverse only when that differs from the
            // wanted order, e.g. int 1 on a little-endian machine with HighByteFirst: 01 00 00 00
            // becomes 00 00 00 01.
            if (BitConverter.IsLittleEndian == (Endianness == Endianness.HighByteFirst))
            {
                Array.Reverse(bytes);
            }
            return bytes;
        }

        /// <summary>
        /// Tests the rounded value, the same rounding the whole-number writers cast with. So
        /// 2147483647.4 fits an int, but 2147483647.5 rounds to 2147483648 and does not. NaN fails
        /// both comparisons.
        /// </summary>
        protected static bool InRange(double value, double min, double max)
        {
            return Math.Round(value) >= min && Math.Round(value) <= max;
        }
    }

    [Serializable]
    public class IntegerBinary : NumberBinary
    {
        public override Enums.TelegramFormatTypes TypeId => Enums.TelegramFormatTypes.IntegerBinary;
        protected override int Size => 4;
        protected override byte[] ToBytes(double value)
        {
            return InRange(value, int.MinValue, int.MaxValue) ? BitConverter.GetBytes((int)Math.Round(value)) : null;
        }
    }

    [Serializable]
    public class Int16Binary : NumberBinary
    {
        public override Enums.TelegramFormatTypes TypeId => Enums.TelegramFormatTypes.Int16Binary;
        protected override int Size => 2;
        protected override byte[] ToBytes(double value)
        {
            return InRange(value, short.MinValue, short.MaxValue) ? BitConverter.GetBytes((short)Math.Round(value)) : null;
        }
    }

    /// <summary>
    /// One byte: 0..255, or -128..-1 as its two's complement.
    /// </summary>
    [Serializable]
    public class Int8Binary : NumberBinary
    {
        public override Enums.TelegramFormatTypes TypeId => Enums.TelegramFormatTypes.Int8Binary;
        protected override int Size => 1;
        protected override byte[] ToBytes(double value)
        {
            // The range runs from sbyte's minimum to byte's maximum, -128..255. The unchecked cast
            // keeps the low byte: -1 gives 0xFF, 200 gives 0xC8.
            return InRange(value, sbyte.MinValue, byte.MaxValue) ? new[] { unchecked((byte)(int)Math.Round(value)) } : null;
        }
    }

    [Serializable]
    public class FloatBinary : NumberBinary
    {
        public override Enums.TelegramFormatTypes TypeId => Enums.TelegramFormatTypes.FloatBinary;
        protected override int Size => 4;
        protected override byte[] ToBytes(double value)
        {
            // Infinities and NaN fail the range test and get ErrorByte.
            return InRange(value, float.MinValue, float.MaxValue) ? BitConverter.GetBytes((float)value) : null;
        }
    }

    [Serializable]
    public class DoubleBinary : NumberBinary
    {
        public override Enums.TelegramFormatTypes TypeId => Enums.TelegramFormatTypes.DoubleBinary;
        protected override int Size => 8;
        protected override byte[] ToBytes(double value)
        {
            // No range test: every double, NaN and infinities included, is written as its own
            // eight bytes.
            return BitConverter.GetBytes(value);
        }
    }
}
