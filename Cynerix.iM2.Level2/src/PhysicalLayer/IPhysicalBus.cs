namespace Cynerix.iM2.Level2.PhysicalLayer
{
    /// <summary>
    /// Represents an async telegram from an external bus.
    /// </summary>
    public interface IPhysicalBus : IPhysical
    {
        /// <summary>
        /// Writes data over this physical on the given register offset.
        /// </summary>
        /// <param name="data">Data to use.</param>
        /// <param name="offset">Register offset.</param>
        void WriteRegisters (byte[] data, int offset);
    }
}
