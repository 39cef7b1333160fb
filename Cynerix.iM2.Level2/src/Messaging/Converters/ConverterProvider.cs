/*
 * Hands out the converters used to turn telegram fields into bytes and back. One shared instance
 * is built by the static constructor. Each parameterless converter sits behind a Lazy field, so it
 * is created on the first read of its property and the same object is returned on every later
 * read. Converters that need a length, a fill character or a header choice are not cached: each
 * Create method builds a new object on every call.
 */
using Cynerix.iM2.Level2.Messaging.Converters.Base;
using Cynerix.iM2.Level2.Messaging.Converters.Custom;
using Cynerix.iM2.Level2.Messaging.Converters.Primitives;

using System;

namespace Cynerix.iM2.Level2.Messaging.Converters
{
    internal class ConverterProvider
    {
        private readonly Lazy<ByteConverter> _byteConverter;
        private readonly Lazy<UShortConverter> _uShortConverter;
        private readonly Lazy<ShortConverter> _shortConverter;
        private readonly Lazy<IntegerConverter> _integerConverter;
        private readonly Lazy<UIntegerConverter> _uIntegerConverter;
        private readonly Lazy<FloatConverter> _floatConverter;
        private readonly Lazy<DoubleConverter> _doubleConverter;
        private readonly Lazy<DateTimeConverter> _dateTimeConverter;
        private readonly Lazy<DoubleStringConverter> _doubleStringConverter;
        private readonly Lazy<DateTimeAsciiConverter> _dateTimeAsciiConverter;

        /// <summary>
        /// Set once by the static constructor and never replaced; the private constructor leaves no
        /// other way to get an instance.
        /// </summary>
        public static ConverterProvider Instance { get; }

        static ConverterProvider()
        {
            Instance = new ConverterProvider();
        }

        private ConverterProvider()
        {
            _byteConverter = CreateLazyConverter<ByteConverter>();
            _shortConverter = CreateLazyConverter<ShortConverter>();
            _integerConverter = CreateLazyConverter<IntegerConverter>();
            _uShortConverter = CreateLazyConverter<UShortConverter>();
            _floatConverter = CreateLazyConverter<FloatConverter>();
            _doubleConverter = CreateLazyConverter<DoubleConverter>();
            _uIntegerConverter = CreateLazyConverter<UIntegerConverter>();
            _dateTimeConverter = CreateLazyConverter<DateTimeConverter>();
            _doubleStringConverter = CreateLazyConverter<DoubleStringConverter>();
            // Built with its own lambda because DateTimeAsciiConverter has no parameterless
            // constructor, which CreateLazyConverter requires through its new() constraint; it
            // uses the combined date and time format.
            _dateTimeAsciiConverter = new Lazy<DateTimeAsciiConverter>(() => new DateTimeAsciiConverter(DateTimeAsciiConverter.DefaultDateTimeFormat));
        }

        public ByteConverter ByteConverter => _byteConverter.Value;
        public UShortConverter UShortConverter => _uShortConverter.Value;
        public ShortConverter ShortConverter => _shortConverter.Value;
        public IntegerConverter IntegerConverter => _integerConverter.Value;
        public UIntegerConverter UIntegerConverter => _uIntegerConverter.Value;
        public FloatConverter FloatConverter => _floatConverter.Value;
        public DoubleConverter DoubleConverter => _doubleConverter.Value;
        public DateTimeConverter DateTimeConverter => _dateTimeConverter.Value;
        public DoubleStringConverter DoubleStringConverter => _doubleStringConverter.Value;
        public DateTimeAsciiConverter DateTimeAsciiConverter => _dateTimeAsciiConverter.Value;
        
        public StringConverter CreateStringConverter(int length, StringConverter.FillCharacter fillCharacter)
        {
            return new StringConverter(length, fillCharacter);
        }

        public WholeNumberStringConverter CreateWholeNumberStringConverter(int length)
        {
            return new WholeNumberStringConverter(length);
        }

        public DynamicStringConverter CreateDynamicStringConverter(WholeNumberStringConverter integerStringConverter, int stringLength)
        {
            return new DynamicStringConverter(integerStringConverter, stringLength);
        }

        /// <summary>
        /// The header is a run of ASCII digits integerStringLength wide, so the body width must fit
        /// in that many digits, e.g. width 2 allows at most 99, or GetBytes throws when it writes
        /// the header.
        /// </summary>
        public DynamicStringConverter CreateDynamicStringConverter(int integerStringLength, int stringLength)
        {
            return new DynamicStringConverter(new WholeNumberStringConverter(integerStringLength), stringLength);
        }

        /// <summary>
        /// Here the header is the body width as two big-endian binary bytes instead of ASCII
        /// digits.
        /// </summary>
        public DynamicStringConverter CreateDynamicStringConverter(int stringLength)
        {
            return new DynamicStringConverter(new UShortConverter(), stringLength);
        }

        public HeaderConverter CreateHeaderConverter()
        {
            // Returns the binary header form, one byte plus a two-byte count, not the ASCII digit
            // form.
            return new HeaderConverter();
        }
        
        /// <summary>
        /// A Lazy built from a factory alone lets only one thread run that factory, so concurrent
        /// first reads still share one converter.
        /// </summary>
        private Lazy<T> CreateLazyConverter<T>() where T : new()
        {
            return new Lazy<T>(() => new T());
        }
    }
}
