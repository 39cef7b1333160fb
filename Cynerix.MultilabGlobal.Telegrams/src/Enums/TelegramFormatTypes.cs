/*
 * Lists the encodings a telegram value can take, both text forms and binary forms of several
 * widths.
 */
using System;
using System.Text;

namespace Cynerix.MultilabGlobal.Telegrams.Enums
{
    public enum TelegramFormatTypes
    {
        Ascii,
        DateTime,
        DotNetBinary,
        DoubleBinary,
        DoubleText,
        FloatBinary,
        IntegerBinary,
        Int16Binary,
        Int8Binary
    }
}
