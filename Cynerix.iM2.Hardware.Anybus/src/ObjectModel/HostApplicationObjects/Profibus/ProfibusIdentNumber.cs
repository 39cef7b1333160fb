namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.HostApplicationObjects.Profibus
{
    /// <summary>
    /// Profibus ident numbers of the module generations.
    /// </summary>
    public enum ProfibusIdentNumber : ushort
    {
        /// <summary>
        /// 6161 is the M30 value and 6165 the M40 value; this enum is public, while the others here
        /// are internal.
        /// </summary>
        M30 = 6161,
        M40 = 6165
    }
}
