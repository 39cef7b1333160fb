namespace Cynerix.iM2.Level2.Utils
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    /// <summary>
    /// Contains helper methods related to <see cref="object"/>'s.
    /// </summary>
    public static class ObjectConverter
    {
        /// <summary>
        /// Resturns the default value of a type.
        /// </summary>
        /// <param name="t">An instance of <see cref="Type"/>.</param>
        /// <returns>An instance which represents the default value of <paramref name="t"/>.</returns>
        public static object GetDefaultValue(Type t)
        {
            // Reference types and Nullable<T> default to null; any other value type gets a boxed
            // zero instance.
            if (t.IsValueType == false || Nullable.GetUnderlyingType(t) != null)
                return null;
            return Activator.CreateInstance(t);
        }

        /// <summary>
        /// Tests if the value can be specifed to the target type. If the
        /// check is failed an appropriate exception will be thrown.
        /// </summary>
        /// <param name="targetType">Type for matching checking.</param>
        /// <param name="value">The value which are checked.</param>
        public static void VerifyInstanceOf(Type targetType, object value)
        {
            // check the given type instance.
            if (targetType == null)
                throw new ArgumentNullException("targetType");

            // check the given value instance if the target is value type.
            if (targetType.IsValueType && value == null)
                throw new ArgumentException("Cannot assign NULL to " + targetType.FullName, "value");

            // check the matching instance.
            if (targetType.IsInstanceOfType(value) == false)
                throw new ArgumentException("Cannot assign " + value + " to " + targetType.FullName, "value");
        }

        /// <summary>
        /// Cast a value into target type instance (bi-directional casting).
        /// </summary>
        /// <param name="targetType">The target type instance.</param>
        /// <param name="value">The value to be cast.</param>
        /// <returns>An object which is cast into the target type.</returns>
        public static object Cast(Type targetType, object value)
        {
            // verify if target type is specified
            if (targetType == null)
                throw new ArgumentNullException("targetType");

            // handle nullable
            var isNullable = Nullable.GetUnderlyingType(targetType) != null;
            // Nullable<T> is converted as T; only a nullable target may accept a null value.
            targetType = Nullable.GetUnderlyingType(targetType) ?? targetType;

            // verify if a value is supplied when target if a value type
            if (!isNullable && targetType.IsValueType && value == null)
                throw new ArgumentException("Cannot assign NULL to " + targetType.FullName, "value");

            // return if value is null
            if (value == null)
                return value;

            // return if value is compatible
            if (targetType.IsInstanceOfType(value))
                return value;

            // cast like a type converter
            object castValue = value;
            // Strategies are tried in order: IConvertible, then enum, then the target's converter
            // (ConvertFrom), then the source's converter (ConvertTo). When one fails, the original
            // value is restored before the next is tried.
            var convertible = castValue as IConvertible;
            if (convertible != null)
            {
                try
                {
                    // InvariantCulture keeps text such as "1.5" parsing the same whatever the
                    // machine's locale is.
                    castValue = convertible.ToType(targetType, CultureInfo.InvariantCulture);
                    VerifyInstanceOf(targetType, castValue);
                    return castValue;
                }
                catch
                {
                    castValue = value;
                }
            }

            // cast like an enum
            if (targetType.IsEnum && castValue != null)
            {
                try
                {
                    var underlyingType = Enum.GetUnderlyingType(targetType);
                    if (underlyingType.IsInstanceOfType(castValue) == false && convertible != null)
                        castValue = convertible.ToType(underlyingType, CultureInfo.InvariantCulture);

                    // handle flag(s)
                    if (Enum.IsDefined(targetType, castValue) || targetType.GetCustomAttributes(typeof(FlagsAttribute), false).Length > 0)
                    {
                        castValue = Enum.ToObject(targetType, castValue);
                        VerifyInstanceOf(targetType, castValue);
                        return castValue;
                    }
                }
                catch
                {
                    castValue = value;
                }
            }

            // cast by type converter (convertFrom)
            try
            {
                var typeConverter = TypeDescriptor.GetConverter(targetType);
                if (typeConverter != null && typeConverter.CanConvertFrom(castValue.GetType()))
                {
                    castValue = typeConverter.ConvertFrom(castValue);
                    VerifyInstanceOf(targetType, castValue);
                    return castValue;
                }
            }
            catch
            {
                castValue = value;
            }

            // cast by type converter (convertTo)
            try
            {
                var typeConverter = TypeDescriptor.GetConverter(castValue.GetType());
                if (typeConverter != null && typeConverter.CanConvertTo(targetType))
                {
                    castValue = typeConverter.ConvertTo(castValue, targetType);
                    VerifyInstanceOf(targetType, castValue);
                    return castValue;
                }
            }
            catch
            {
                castValue = value;
            }

            // fail
            throw new InvalidCastException("Cannot assign " + value + " to " + targetType.FullName);
        }
    }
}
