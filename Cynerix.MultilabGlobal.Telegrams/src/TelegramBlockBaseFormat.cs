/*
 * Base for telegram blocks whose output goes through a replaceable formatter held in Format. The
 * property raises a change notification when the formatter reference changes, and its XmlElement
 * attributes tie each concrete formatter type to an element name so XmlSerializer can write and
 * read the polymorphic value. PredefinedFormats holds optional formatter presets that derived
 * blocks may fill.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace Cynerix.MultilabGlobal.Telegrams
{
    [Serializable]
    public abstract class TelegramBlockBaseFormat : TelegramBlockBase
    {
        protected FormatBase _format;

        protected TelegramBlockBaseFormat()
        {
        }

        protected TelegramBlockBaseFormat(FormatBase format)
        {
            // Stored directly without a notification and may be null; derived constructors replace
            // null with their default.
            _format = format;
        }

        [XmlElement(ElementName = "FormatAscii", Type = typeof(Ascii))]
        [XmlElement(ElementName = "FormatTime", Type = typeof(DateTime))]
        [XmlElement(ElementName = "FormatDotNetBinary", Type = typeof(DotNetBinary))]
        [XmlElement(ElementName = "FormatDoubleBinary", Type = typeof(DoubleBinary))]
        [XmlElement(ElementName = "FormatDoubleText", Type = typeof(DoubleText))]
        [XmlElement(ElementName = "FormatFloatBinary", Type = typeof(FloatBinary))]
        [XmlElement(ElementName = "FormatIntegerBinary", Type = typeof(IntegerBinary))]
        [XmlElement(ElementName = "FormatInt8Binary", Type = typeof(Int8Binary))]
        [XmlElement(ElementName = "FormatInt16Binary", Type = typeof(Int16Binary))]
        public FormatBase Format
        {
            get { return _format; }
            set
            {
                // Assigning the same instance again raises no notification.
                if (_format != value)
                {
                    _format = value;
                    OnPropertyChanged("Format");
                }
            }
        }

        public override Type[] GetAdvicedFormatters()
        {
            // Only the abstract type is offered here; derived blocks override this with concrete
            // formatter lists.
            return new[]
                {
                    typeof (FormatBase)
                };
        }

        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        public FormatBase[] PredefinedFormats { get; set; }
    }
}
