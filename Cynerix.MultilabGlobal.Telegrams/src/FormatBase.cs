using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using Cynerix.MultilabGlobal.Service.General.Utils;

namespace Cynerix.MultilabGlobal.Telegrams
{
    /// <summary>
    /// This is the base for Formatters for Strings converting objects to byte[]'s for sending by the collective telegrams, usually a process reaction.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(Ascii))]
    [XmlInclude(typeof(DateTime))]
    [XmlInclude(typeof(DotNetBinary))]
    [XmlInclude(typeof(DoubleBinary))]
    [XmlInclude(typeof(DoubleText))]
    [XmlInclude(typeof(FloatBinary))]
    [XmlInclude(typeof(IntegerBinary))]
    [XmlInclude(typeof(Int8Binary))]    
    [XmlInclude(typeof(Int16Binary))]
    public abstract class FormatBase : EditableBase, IFormat
    {
        /// <summary>
        /// Gets the type of this formatter.
        /// </summary>
        [XmlIgnore]
        public abstract Enums.TelegramFormatTypes TypeId { get; }
        /// <summary>
        /// Create a new Formatter
        /// </summary>
        protected FormatBase()
        {
            ParamatersVisible = true;
        }
        /// <summary>
        /// When overridden in a derived class, this function converts the specified object to byte[].
        /// </summary>
        /// <param name="value">The object that should be converted.</param>
        /// <returns>a byte array with the converted value</returns>
        public virtual byte[] GetBytes(object value)
        {
            // A null value yields null rather than an empty array, so callers must handle a null
            // result for a missing value.
            if(value==null){return null;}

            // The fallback encoding is the .NET binary serialization of the object, not a
            // fixed-width value; derived formatters override this to produce the telegram's real
            // byte layout.
            var serializer = new BinaryFormatter();
            var stream = new System.IO.MemoryStream();
            serializer.Serialize(stream, value);
            return stream.ToArray();
        }

        /// <summary>
        /// Returns the types supported for this formatter. If no types are set, the formatter defaults to ALL types
        /// </summary>
        /// <returns></returns>
        public virtual Type[] SupportedTypes()
        {
            // Only SupportedTypeAttribute instances are gathered, including those inherited from
            // base formatter classes.
            List<Type> result = new List<Type>();
            foreach (Attribute attr in Attribute.GetCustomAttributes(GetType(), typeof(SupportedTypeAttribute)))
            {
                if(attr is SupportedTypeAttribute)
                    result.Add(((SupportedTypeAttribute)attr).SupportedType);
            }
            // With no attribute the formatter accepts anything, reported as the single type
            // object.
            if (result.Count == 0) { return new [] {typeof(object)}; }
            return result.ToArray();
        }

        /// <summary>
        /// Returns whether a formatter is supported.
        /// </summary>
        /// <param name="toTest">The type that needs to be tested.</param>
        /// <returns>True is the type can be used with this formatter</returns>
        public virtual bool IsSupported(Type toTest)
        {
            // This tracks whether any attribute exists, so that a formatter without attributes
            // accepts every type, the same rule SupportedTypes uses.
            bool hasAttribute = false;
            foreach (Attribute attr in Attribute.GetCustomAttributes(GetType(), typeof(SupportedTypeAttribute)))
            {
                hasAttribute = true;
                // IsAssignableFrom means a derived type passes when its base is listed: an
                // attribute naming object accepts every type.
                if(((SupportedTypeAttribute)attr).SupportedType.IsAssignableFrom(toTest))
                    return true;
            }
            // Reaching here means either no attribute exists, which allows the type, or none
            // matched, which rejects it.
            return !hasAttribute;
        }

        /// <summary>
        /// Returns the types supported for this formatter. If no types are set, the formatter defaults to ALL types
        /// </summary>
        /// <param name="toResolve">The type of the formatter to resolve. This type should derive from Formatbase.</param>
        /// <returns>The list of supported types of the formatter.</returns>
        public static Type[] SupportedTypes(Type toResolve)
        {
            // The check comes before Activator.CreateInstance so that a wrong type fails with an
            // ArgumentException; the formatter still needs a public parameterless constructor.
            if(!typeof(IFormat).IsAssignableFrom(toResolve)){throw new ArgumentException("Formatter should implement IFormat", "toResolve");}
            return ((IFormat) Activator.CreateInstance(toResolve)).SupportedTypes();
        }

        /// <summary>
        /// Returns whether a formatter is supported.
        /// </summary>
        /// <param name="format">The type of the formatter to resolve. This type should implement IFormat.</param>
        /// <param name="toTest">The type that needs to be tested.</param>
        /// <returns></returns>
        public static bool IsSupported(Type format, Type toTest)
        {
            // Each call creates a throwaway formatter instance just to ask it, so instance
            // overrides of IsSupported are honoured.
            if (!typeof(IFormat).IsAssignableFrom(format)) { throw new ArgumentException("Formatter should implement IFormat", "format"); }
            return ((IFormat)Activator.CreateInstance(format)).IsSupported(toTest);
        }

        /// <summary>
        /// Returns the name of this formatter.
        /// </summary>
        /// <returns>The name of this formatter.</returns>
        public override string ToString()
        {
            // The display name is the enum name of the type id, not a localized text.
            return TypeId.ToString();
        }

        /// <summary>
        /// Gets whether [parameters are visible for configuration] /
        /// Sets whether [parameters are visible for configuration] /
        /// </summary>
        public bool ParamatersVisible { get; set; }
    }

    /// <summary>
    /// This attribute can be used in a formatter expose to the BlockBase GetAdvicedFormatter function.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class AdvicedFormatterAttribute : Attribute
    {
        /// <summary>
        /// Creates a new version of the AdvicedFormatterAttribute.
        /// </summary>
        public AdvicedFormatterAttribute()
        {}
    }

    /// <summary>
    /// This attribute marks a telegram block as hidden.
    /// </summary>
    public class HiddenBlockAttribute : Attribute
    {
        /// <summary>
        /// Creates a new version of the HiddenBlockAttribute.
        /// </summary>
        public HiddenBlockAttribute()
        {}
    }
}
