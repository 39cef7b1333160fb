/*
 * Reads typed values one after another from a byte array, using a cursor that marks where the next
 * read starts. Most getters fetch a converter from ConverterProvider.Instance and hand it to
 * GetValue. GetValue decodes the bytes from the cursor onward, using a new array built with Skip
 * and ToArray, and then moves the cursor forward by the converter's Length. Calls must follow the
 * order of the fields in the data. IsDone and GetRemainingBytes report what is left.
 */
using System.Linq;
using Cynerix.iM2.Level2.Messaging.Converters.Base;
using Cynerix.iM2.Level2.Messaging.Converters.Custom;
using Cynerix.iM2.Level2.Messaging.Converters.Primitives;
using Cynerix.iM2.Level2.Messaging.Telegrams;
using System;

namespace Cynerix.iM2.Level2.Messaging.Converters
{
	public class ByteArrayIterator
	{
		private readonly byte[] _data;
		/// <summary>
		/// Starts at 0 and only moves forward, by each converter's Length once it has decoded.
		/// </summary>
		private int _currentIndex;

		internal ByteArrayIterator(byte[] data)
		{
			_data = data;
		}

		public byte GetByte()
		{
			return GetValue(ConverterProvider.Instance.ByteConverter);
		}

		public ushort GetUshort()
		{
			return GetValue(ConverterProvider.Instance.UShortConverter);
		}

		public short GetShort()
		{
			return GetValue(ConverterProvider.Instance.ShortConverter);
		}

		public int GetInteger()
		{
			return GetValue(ConverterProvider.Instance.IntegerConverter);
		}

		public uint GetUint()
		{
			return GetValue(ConverterProvider.Instance.UIntegerConverter);
		}

		public double GetDouble()
		{
			return GetValue(ConverterProvider.Instance.DoubleConverter);
		}

		public float GetFloat()
		{
			return GetValue(ConverterProvider.Instance.FloatConverter);
		}

		public DateTime GetDateTime()
		{
			return GetValue(ConverterProvider.Instance.DateTimeConverter);
		}

		public DateTime GetDateTimeAscii()
		{
			return GetValue(ConverterProvider.Instance.DateTimeAsciiConverter);
		}

		public ushort GetWholeNumberFromString(int length)
		{
			return GetValue(ConverterProvider.Instance.CreateWholeNumberStringConverter(length));
		}

		public string GetString(int stringLength)
		{
			return GetValue(ConverterProvider.Instance.CreateStringConverter(stringLength,
				StringConverter.FillCharacter.Whitespace));
		}

		public string GetStringTrailingNull(int stringLength)
		{
			return GetValue(ConverterProvider.Instance.CreateStringConverter(stringLength,
				StringConverter.FillCharacter.Null));
		}

		public string GetDynamicString(int integerStringLength)
		{
			var countConverter = ConverterProvider.Instance.CreateWholeNumberStringConverter(integerStringLength);

			// Peeks so the cursor stays on the count field; the GetValue below then decodes from
			// the count onward and advances by the dynamic converter's Length.
			uint stringLength = PeekValue<ushort>(countConverter);

			var stringConverter = ConverterProvider.Instance.CreateDynamicStringConverter(countConverter,
				(int)stringLength);
			return GetValue(stringConverter);
		}

		public string GetDynamicString()
		{
			var countConverter = ConverterProvider.Instance.UShortConverter;

			// Peeks the ushort count without moving the cursor, as in the overload above.
			uint stringLength = PeekValue<ushort>(countConverter);

			var stringConverter = ConverterProvider.Instance.CreateDynamicStringConverter((int)stringLength);
			return GetValue(stringConverter);
		}

		public double GetDoubleFromString()
		{
			return GetValue(ConverterProvider.Instance.DoubleStringConverter);
		}

		public HeaderTelegram GetHeader()
		{
			var converter = ConverterProvider.Instance.CreateHeaderConverter();
			// When _data is null, null reaches the converter, but the cursor still advances.
			var value = converter.GetValue(_data?.Skip(_currentIndex).ToArray());
			_currentIndex += converter.Length;
			return value;
		}

		public bool IsDone
		{
			get
			{
				if (_data == null)
				{
					return true;
				}
				// True only when the cursor sits exactly at the end of the data; null data counts
				// as done.
				return _data.Length == _currentIndex;
			}
		}

		internal byte[] GetRemainingBytes()
		{
			return _data?.Skip(_currentIndex).ToArray();
		}

		private T PeekValue<T>(PrimitiveTypeConverterBase<T> converter)
		{
			return converter.GetValue(_data?.Skip(_currentIndex).ToArray());
		}

		private T GetValue<T>(PrimitiveTypeConverterBase<T> converter)
		{
			// Decodes before advancing, so an exception from the converter leaves the cursor where
			// it was.
			T value = PeekValue(converter);
			_currentIndex += converter.Length;
			return value;
		}
	}
}
