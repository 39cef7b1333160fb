using System.Collections.Generic;
using Cynerix.iM2.Level2.Messaging.Converters.Base;

namespace Cynerix.iM2.Level2.Messaging.Converters
{
	/// <summary>
	/// Sequential writer for one message, the counterpart of <see cref="ByteArrayIterator"/>: each Create call
	/// appends the converter's bytes and returns the builder, so fields go out in call order.
	/// </summary>
	public class ByteArrayBuilder
	{
		private readonly List<byte> _data = new List<byte>();

		internal ByteArrayBuilder()
		{
		}

		public ByteArrayBuilder CreateByte(byte value)
		{
			return Create(ConverterProvider.Instance.ByteConverter, value);
		}

		public ByteArrayBuilder CreateUshort(ushort value)
		{
			return Create(ConverterProvider.Instance.UShortConverter, value);
		}

		public ByteArrayBuilder CreateWholeNumberString(ushort value, int length)
		{
			return Create(ConverterProvider.Instance.CreateWholeNumberStringConverter(length), value);
		}

		public byte[] GetResult()
		{
			return _data.ToArray();
		}

		private ByteArrayBuilder Create<T>(PrimitiveTypeConverterBase<T> converter, T value)
		{
			_data.AddRange(converter.GetBytes(value));
			return this;
		}
	}
}
