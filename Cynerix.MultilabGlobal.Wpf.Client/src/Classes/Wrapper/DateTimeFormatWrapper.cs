using System;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Enums;

namespace Cynerix.MultilabGlobal.Wpf.Client.Classes.Wrapper
{
    /// <summary>A time stamp format offered for telegrams, with an example of the current time.</summary>
    public class DateTimeFormatWrapper
    {
        public DateTimeFormatWrapper(EnumDateTimeFormats format)
        {
            Format = format;
        }

        public EnumDateTimeFormats Format { get; private set; }

        public string DateTimeFormatString
        {
            get { return Format.ToString(); }
        }

        public string Example
        {
            get { return DateTime.Now.ToString(DateTimeFormatString); }
        }
    }
}
