namespace Cynerix.iM2.Level2.Utils
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Text;
    using System.Xml.Serialization;

    /// <summary>
    /// Represents a data element encapsulated within a DataCollection.
    /// </summary>
    [Serializable]
    public class DataItem : DataObjectBase
    {
        /// <summary>
        /// Filling every byte of a field with this value marks it as faulty on the wire; Accept
        /// reads an all-F field back as Invalid, so a valid value whose bytes are all this value
        /// cannot be told apart from an error.
        /// </summary>
        private const byte ERROR_BYTE = 0x46; // 0x46 = 70 = F
        /// <summary>
        /// Filling every byte with spaces marks the field as unused; Accept checks for an all-error
        /// field first, so only a field made entirely of spaces becomes Unused.
        /// </summary>
        private const byte UNUSED_BYTE = 0x20; // 0x20 = 32 = Space

        /// <summary>
        /// Initializes a new <see cref="DataItem"/> class.
        /// </summary>
        public DataItem()
        {
        }

        /// <summary>
        /// Occurs when the value of this instance changes.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler ValueChanged;

        /// <summary>
        /// Cached result of GetTypeFromTypeCode; ChangeType resets it to null so it is rebuilt for
        /// the new type code.
        /// </summary>
        private Type _type;
        private object _value;
        private DataState _state;
        private TypeCode _typeCode = TypeCode.Object;
        private const char BLANK_SPACE = ' ';

        /// <summary>
        /// Gets the type of this <see cref="DataItem"/> instance.
        /// </summary>
        [XmlIgnore]
        public Type Type
        {
            // Built lazily because TypeCode is the only serialized member; after XML
            // deserialization the Type is rebuilt from it on first use.
            get { return _type ?? (_type = GetTypeFromTypeCode(TypeCode)); }
        }

        /// <summary>
        /// Gets the state of this <see cref="DataItem"/> instance.
        /// </summary>
        [XmlIgnore]
        public DataState State
        {
            get { return _state; }

            set
            {
                if (_state != value)
                {
                    _state = value;
                    OnPropertyChanged("State");
                }
            }
        }

        /// <summary>
        /// Gets the instance of <see cref="Object"/> that is wrapped by this <see cref="DataItem"/>.
        /// </summary>
        [XmlIgnore]
        public object Value
        {
            get { return _value; }

            set
            {
                // This is a reference comparison on object, so boxed values that are equal still
                // count as a change and raise ValueChanged each time they are assigned.
                if (_value != value)
                {
                    _value = value;
                    OnValueChanged();
                    OnPropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="TypeCode"/> of current instance.
        /// </summary>
        public TypeCode TypeCode
        {
            get { return _typeCode; }

            set
            {
                if (_typeCode != value)
                {
                    _typeCode = value;
                    OnPropertyChanged("TypeCode");
                }
            }
        }

        /// <summary>
        /// Copies the bytes of this instance to the specified buffer.
        /// </summary>
        /// <param name="buffer">Destination buffer.</param>
        /// <param name="offset">Offset within the destination buffer.</param>
        public override void Apply(byte[] buffer, int offset)
        {
            // convert value to bytes
            byte[] bytes = null;
            // States outside the three listed produce no bytes, and the destination buffer is left
            // as it was.
            switch (State)
            {
                case DataState.Unused:
                    bytes = GetUnusedBytes();
                    break;
                case DataState.Invalid:
                    bytes = GetErrorBytes();
                    break;
                case DataState.Valid:
                    // The cast in GetValueBytes must match TypeCode exactly (unboxing), which
                    // holds because SetValue always stores the value through ObjectConverter.Cast
                    // to Type.
                    bytes = GetValueBytes(Value);
                    break;
            }

            // write directly to buffer
            if (bytes != null && bytes.Length > 0)
                Array.Copy(bytes, 0, buffer, offset, bytes.Length);
        }

        /// <summary>
        /// Copies the bytes that starts at the specified offset in the specified buffer to this instance.
        /// </summary>
        /// <param name="buffer">Source buffer.</param>
        /// <param name="offset">Offset within the source buffer.</param>
        public override void Accept(byte[] buffer, int offset)
        {
            // copy bytes to an internal buffer
            var bytes = new byte[Capacity];
            // Reads exactly Capacity bytes; the buffer must hold at least offset + Capacity bytes,
            // otherwise this throws IndexOutOfRangeException.
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = buffer[offset + i];
            }

            // convert internal buffer from bytes to value
            if (bytes.Any(b => b != ERROR_BYTE))
            {
                if (bytes.Any(b => b != UNUSED_BYTE))
                    SetValue(GetValueFromBytes(bytes));
                else
                {
                    // UNUSED_BYTE
                    MarkAs(DataState.Unused);
                }
            }
            else
            {
                // ERROR_BYTE
                MarkAs(DataState.Invalid);
            }
        }

        /// <summary>
        /// Marks this <see cref="DataItem"/> instance with the specified <see cref="DataState"/>.
        /// </summary>
        /// <param name="state">An instance of <see cref="DataState"/>.</param>
        public sealed override void MarkAs(DataState state)
        {
            // Valid is never set here; it is reached only through SetValue, which also supplies
            // the value.
            if (state == DataState.Valid)
                throw new ArgumentException("state");

            if (State != state)
            {
                State = state;

                // When Value was already null, the Value setter raises nothing, so the events are
                // raised by hand. Either way a listener hears about the state change exactly once.
                var reportUnusedOrInvalid = (Value != null);
                // Clearing the value while State is already updated means ValueChanged listeners
                // see the new state along with the null value.
                Value = null;

                if (!reportUnusedOrInvalid)
                {
                    OnValueChanged();
                    OnPropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// Sets the specified value to this <see cref="DataItem"/> instance.
        /// </summary>
        /// <param name="value">An instance of <see cref="object"/>.</param>
        public void SetValue(object value)
        {
            // Null means "no value" and turns into Unused rather than an error.
            if (value == null)
            {
                MarkAs(DataState.Unused);
                return;
            }

            try
            {
                switch (TypeCode)
                {
                    // A type code of Empty takes only blank input: a non-empty value is ignored
                    // silently and leaves the state unchanged, while an empty one is rejected and,
                    // through the catch, marks the item Invalid.
                    case TypeCode.Empty:
                        if (!string.IsNullOrEmpty(value.ToString()))
                            return;
                        throw new ArgumentException("value");
                    case TypeCode.DBNull:
                        throw new ArgumentException("value");
                }

                // State is set before Value so ValueChanged handlers see Valid. When the cast
                // fails, the catch resets the item to Invalid.
                State = DataState.Valid;
                Value = ObjectConverter.Cast(Type, value);
            }
            catch
            {
                // Any failure to convert, including a thrown ArgumentException, ends as Invalid
                // and is never propagated to the caller.
                MarkAs(DataState.Invalid);
            }
        }

        /// <summary>
        /// Gets the value of this <see cref="DataItem"/> as an instance of the specified type.
        /// </summary>
        /// <typeparam name="T">Type of the result.</typeparam>
        /// <returns>An instance of <typeparamref name="T"/>.</returns>
        public T GetValue<T>()
        {
            // When the item is Unused or Invalid, Value is null, so for a non-nullable value type
            // T this throws ArgumentException.
            return (T)ObjectConverter.Cast(typeof(T), Value);
        }

        private byte[] GetErrorBytes()
        {
            // create bytes
            var bytes = new byte[Capacity];
            bytes.Populate(ERROR_BYTE);

            // return
            return bytes;
        }

        private byte[] GetUnusedBytes()
        {
            // create bytes
            var bytes = new byte[Capacity];
            bytes.Populate(UNUSED_BYTE);

            // return
            return bytes;
        }

        /// <summary>
        /// Returns the bytes that represent the specified <see paramref="value"/>.
        /// </summary>
        /// <param name="value">An object whose bytes needs to be returned.</param>
        /// <returns>An array of <see cref="byte"/>.</returns>
        protected virtual byte[] GetValueBytes(object value)
        {
            switch (TypeCode)
            {
                case TypeCode.Boolean:
                    // ByteOrder is not passed for single-byte types, since byte order does not
                    // matter at width 1.
                    return new ByteConverter().GetBytes((bool)value);
                case TypeCode.Byte:
                    return new ByteConverter().GetBytes((byte)value);
                case TypeCode.Char:
                    return new ByteConverter().GetBytes((char)value, ByteOrder);
                case TypeCode.DBNull:
                    return GetUnusedBytes();
                case TypeCode.DateTime:
                    // A DateTime is sent as its 64-bit Ticks, so Kind is lost and the value
                    // rebuilt on read has Unspecified kind.
                    return new ByteConverter().GetBytes(((DateTime)value).Ticks, ByteOrder);
                case TypeCode.Decimal:
                    return new ByteConverter().GetBytes((decimal)value, ByteOrder);
                case TypeCode.Double:
                    return new ByteConverter().GetBytes((double)value, ByteOrder);
                case TypeCode.Empty:
                    // With the Capacity of 0 set by ChangeType, this yields an empty array and
                    // Apply writes nothing.
                    return Encoding.ASCII.GetBytes(StringFactory.CreateString(BLANK_SPACE, Capacity));
                case TypeCode.Int16:
                    return new ByteConverter().GetBytes((short)value, ByteOrder);
                case TypeCode.Int32:
                    return new ByteConverter().GetBytes((int)value, ByteOrder);
                case TypeCode.Int64:
                    return new ByteConverter().GetBytes((long)value, ByteOrder);
                case TypeCode.Object:
                    throw new ArgumentException("value.TypeCode");
                case TypeCode.SByte:
                    // An sbyte is written as its single raw byte, matching the one byte that
                    // GetValueFromBytes reads back with ToSByte.
                    return new ByteConverter().GetBytes(unchecked((byte)(sbyte)value));
                case TypeCode.Single:
                    return new ByteConverter().GetBytes((float)value, ByteOrder);
                case TypeCode.String:
                    // The string is cut or padded with spaces to exactly Capacity. ASCII encoding
                    // turns any non-ASCII character into '?'.
                    return Encoding.ASCII.GetBytes(StringFactory.Resize((string)value, Capacity, BLANK_SPACE));
                case TypeCode.UInt16:
                    return new ByteConverter().GetBytes((ushort)value, ByteOrder);
                case TypeCode.UInt32:
                    return new ByteConverter().GetBytes((uint)value, ByteOrder);
                case TypeCode.UInt64:
                    return new ByteConverter().GetBytes((ulong)value, ByteOrder);
                default:
                    throw new NotSupportedException("value.TypeCode");
            }
        }

        /// <summary>
        /// Returns the object which is represented by the specified bytes.
        /// </summary>
        /// <param name="bytes">An array of <see cref="byte"/> from which instance of <see cref="object"/> is to be created.</param>
        /// <returns>An instance of <see cref="object"/>.</returns>
        protected virtual object GetValueFromBytes(byte[] bytes)
        {
            switch (TypeCode)
            {
                case TypeCode.Boolean:
                    return new ByteConverter().ToBoolean(bytes, 0);
                case TypeCode.Byte:
                    return new ByteConverter().ToByte(bytes, 0);
                case TypeCode.Char:
                    return new ByteConverter().ToChar(bytes, 0);
                case TypeCode.DBNull:
                    return null;
                case TypeCode.DateTime:
                    return new DateTime(new ByteConverter().ToInt64(bytes, 0, ByteOrder));
                case TypeCode.Decimal:
                    return new ByteConverter().ToDecimal(bytes, 0, ByteOrder);
                case TypeCode.Double:
                    return new ByteConverter().ToDouble(bytes, 0, ByteOrder);
                case TypeCode.Empty:
                    return string.Empty;
                case TypeCode.Int16:
                    return new ByteConverter().ToInt16(bytes, 0, ByteOrder);
                case TypeCode.Int32:
                    return new ByteConverter().ToInt32(bytes, 0, ByteOrder);
                case TypeCode.Int64:
                    return new ByteConverter().ToInt64(bytes, 0, ByteOrder);
                case TypeCode.Object:
                    throw new ArgumentException("value.TypeCode");
                case TypeCode.SByte:
                    return new ByteConverter().ToSByte(bytes, 0);
                case TypeCode.Single:
                    return new ByteConverter().ToSingle(bytes, 0, ByteOrder);
                case TypeCode.String:
                    // Trailing pad spaces are removed, so a string that really ends in spaces does
                    // not survive a round trip.
                    return Encoding.ASCII.GetString(bytes).TrimEnd(BLANK_SPACE);
                case TypeCode.UInt16:
                    return new ByteConverter().ToUInt16(bytes, 0, ByteOrder);
                case TypeCode.UInt32:
                    return new ByteConverter().ToUInt32(bytes, 0, ByteOrder);
                case TypeCode.UInt64:
                    return new ByteConverter().ToUInt64(bytes, 0, ByteOrder);
                default:
                    throw new NotSupportedException("value.TypeCode");
            }
        }

        /// <summary>
        /// Returns the type of object that corresponds to the specified <see cref="TypeCode"/>.
        /// </summary>
        /// <param name="typeCode">An instance of <see cref="TypeCode"/>.</param>
        /// <returns>An instance of <see cref="Type"/>.</returns>
        protected virtual Type GetTypeFromTypeCode(TypeCode typeCode)
        {
            switch (typeCode)
            {
                case TypeCode.Boolean:
                    return typeof(bool);
                case TypeCode.Byte:
                    return typeof(byte);
                case TypeCode.Char:
                    return typeof(char);
                case TypeCode.DBNull:
                    return typeof(object);
                case TypeCode.DateTime:
                    return typeof(DateTime);
                case TypeCode.Decimal:
                    return typeof(decimal);
                case TypeCode.Double:
                    return typeof(double);
                case TypeCode.Empty:
                    return typeof(string);
                case TypeCode.Int16:
                    return typeof(short);
                case TypeCode.Int32:
                    return typeof(int);
                case TypeCode.Int64:
                    return typeof(long);
                case TypeCode.Object:
                    return typeof(object);
                case TypeCode.SByte:
                    return typeof(sbyte);
                case TypeCode.Single:
                    return typeof(float);
                case TypeCode.String:
                    return typeof(string);
                case TypeCode.UInt16:
                    return typeof(ushort);
                case TypeCode.UInt32:
                    return typeof(uint);
                case TypeCode.UInt64:
                    return typeof(ulong);
                default:
                    return typeof(object);
            }
        }

        /// <summary>
        /// Raises the <see cref="ValueChanged"/> event.
        /// </summary>
        protected virtual void OnValueChanged()
        {
            // The handler is copied to a local first, so an unsubscribe on another thread between
            // the check and the call cannot cause a null call.
            var handler = ValueChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Releases all unmanaged and optionally managed resources. Clears the events.
        /// </summary>
        public override void Dispose()
        {
            // Subscribers are cleared so the collection's handlers do not keep this item alive
            // after disposal.
            ValueChanged = null;
            base.Dispose();
        }

        /// <summary>
        /// Converts this <see cref="DataItem"/> instance from one TypeCode to another.
        /// </summary>
        /// <param name="typeCode">New <see cref="TypeCode"/> for this instance.</param>
        public void ChangeType(TypeCode typeCode)
        {
            if (TypeCode != typeCode)
            {
                switch (typeCode)
                {
                    case TypeCode.Empty:
                    case TypeCode.DBNull:
                        // Sizes in bytes: 0 for Empty and DBNull, a fixed 255 for strings, and the
                        // width from ByteConverter.TypeCodeMap otherwise, for example 4 for Int32.
                        Capacity = 0;
                        break;
                    case TypeCode.Object:
                    case TypeCode.String:
                        Capacity = 255;
                        break;
                    default:
                        Capacity = ByteConverter.TypeCodeMap[typeCode];
                        break;
                }

                // TypeCode and Capacity change before the type cache is cleared and the value
                // re-cast, so SetValue converts to the new type.
                TypeCode = typeCode;

                _type = null;

                // The existing value is re-cast into the new type. When it cannot be converted,
                // the item becomes Invalid; when it is null, the item becomes Unused.
                SetValue(Value);
            }
        }

        /// <summary>
        /// Creates a new <see cref="DataItem"/> instance.
        /// </summary>
        /// <param name="name">Name of the <see cref="DataItem"/>.</param>
        /// <typeparam name="T">Type of value for this <see cref="DataItem"/>.</typeparam>
        /// <returns>An instance of <see cref="DataItem"/>.</returns>
        public static DataItem Create<T>(string name)
        {
            // determine type
            var type = typeof(T);

            // handle nullable
            type = Nullable.GetUnderlyingType(type) ?? type;

            // handle enum
            if (type.IsEnum)
                type = Enum.GetUnderlyingType(type);

            // create data item
            var dataItem = new DataItem();

            // convert type into type code
            var typeCode = Type.GetTypeCode(type);

            // update data item
            dataItem.Name = name;
            // Nullable and enum types have already been reduced to their underlying primitive
            // here, so for example an int-based enum gives an Int32 item of 4 bytes.
            dataItem.ChangeType(typeCode);

            // exit
            return dataItem;
        }
    }
}
