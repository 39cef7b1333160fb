using System;

namespace Cynerix.MultilabGlobal.Telegrams
{
    /// <summary>
    /// Names a value type a formatter accepts (see FormatBase.SupportedTypes and IsSupported).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class SupportedTypeAttribute : Attribute
    {
        public SupportedTypeAttribute(Type supportedType)
        {
            SupportedType = supportedType;
        }

        public Type SupportedType { get; private set; }
    }
}
