namespace Cynerix.iM2.Hardware.Anybus.Modules.Profibus.M30
{
    /// <summary>
    /// Buffer modes of Profibus M30 modules.
    /// </summary>
    internal enum BufferMode : byte
    {
        /// <summary>
        /// Values 1 to 4 are not listed, so a raw byte that is not one of these four values has no
        /// name here.
        /// </summary>
        StandardMode = 0,
        StandardMode2 = 5,
        ParameterDataMode2 = 6,
        ProcessDataMode2 = 7
    }
}
