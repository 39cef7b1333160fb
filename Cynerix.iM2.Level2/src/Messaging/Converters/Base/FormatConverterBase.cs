using Cynerix.iM2.Level2.Messaging.Converters.Primitives;
using System;

namespace Cynerix.iM2.Level2.Messaging.Converters.Base
{
    /// <summary>
    /// Provides common functionality used for all converters that need a specific format, e.g. string, double, DateTime.
    /// </summary>
    /// <typeparam name="T">The type that the converter  is supposed to convert.</typeparam>
    internal abstract class FormatConverterBase<T>: PrimitiveTypeConverterBase<T> where T: struct
    {
        protected readonly string Format;
        protected readonly IFormatProvider FormatProvider;
        protected readonly StringConverter StringConverter;

        public sealed override int Length { get; }
        
        protected FormatConverterBase(string format, IFormatProvider formatProvider, int length)
        {
            // An empty format would give a zero-length field, so it is rejected.
            if(string.IsNullOrEmpty(format))
            {
                throw new NotSupportedException("The provided format is not supported.");
            }

            Format = format;
            FormatProvider = formatProvider;
            StringConverter = new StringConverter(length, StringConverter.FillCharacter.Whitespace);
            Length = length;
        }

        /// <summary>
        /// Field width equals the format length, which holds only when formatted output is exactly
        /// that long.
        /// </summary>
        protected FormatConverterBase(string format, IFormatProvider formatProvider) : this(format, formatProvider, format.Length)
        {
        }
    }
}
