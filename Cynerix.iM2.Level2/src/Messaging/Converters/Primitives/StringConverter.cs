/*
 * Maps a string to a fixed-width ASCII field and back. Short values are padded on the right with
 * the chosen fill character, and reading strips that character from the end, so every encoded
 * value has the same width.
 */
using Cynerix.iM2.Level2.Messaging.Converters.Base;
using System;
using System.Text;

namespace Cynerix.iM2.Level2.Messaging.Converters.Primitives
{
    internal sealed class StringConverter : PrimitiveTypeConverterBase<string>
    {
        internal enum FillCharacter
        {
            Whitespace,
            Null,
        }

        private readonly char _fillCharacter;

        public override int Length { get; }

        public StringConverter(int length, FillCharacter fillCharacter)
        {
            Length = length;
            switch (fillCharacter)
            {
                case FillCharacter.Whitespace:
                    _fillCharacter = ' ';
                    break;
                case FillCharacter.Null:
                    _fillCharacter = '\0';
                    break;
                default:
                    // Reached only by values cast to the enum that are neither of its two members.
                    throw new ArgumentOutOfRangeException("fillCharacter", fillCharacter, null);
            }
        }

        public override byte[] GetBytes(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            if (value.Length > Length)
            {
                // Too-long strings are rejected rather than truncated.
                throw new ArgumentException(string.Format("The length of the string cannot be greater than {0}", Length));
            }
            
            var stringToConvert = value.PadRight(Length, _fillCharacter);
            // Example: width 5 with Null fill turns "ab" into 61 62 00 00 00. Encoding.ASCII
            // writes characters outside ASCII as '?'.
            return Encoding.ASCII.GetBytes(stringToConvert);
        }

        public override string GetValue(byte[] bytes)
        {
            var dataBytes = GetData(bytes);

            // TrimEnd also removes fill characters that ended the original string, so "ab "
            // written with Whitespace fill reads back as "ab".
            return Encoding.ASCII.GetString(dataBytes).TrimEnd(_fillCharacter);
        }
    }
}
