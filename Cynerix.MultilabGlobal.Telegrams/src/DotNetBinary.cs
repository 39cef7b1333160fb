using System;

namespace Cynerix.MultilabGlobal.Telegrams
{
    /// <summary>
    /// Writes the value with the .NET binary serialization of FormatBase.
    /// </summary>
    [Serializable]
    public class DotNetBinary : FormatBase
    {
        public override Enums.TelegramFormatTypes TypeId => Enums.TelegramFormatTypes.DotNetBinary;
    }
}
