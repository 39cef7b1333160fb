using System;

namespace Cynerix.iM2.Shared
{
    /// <summary>
    /// Says which DateTimeKind the value of a DateTime property read from the database stands for.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class LoadDateTimeKindAttribute : Attribute
    {
        public LoadDateTimeKindAttribute(DateTimeKind kind)
        {
            Kind = kind;
        }

        public DateTimeKind Kind { get; private set; }
    }
}
