namespace Cynerix.Core.Protocols.Rvp.Utilities
{
    public interface INumberHelper
    {
        string CreateFormat(int precision);

        /// <summary>
        /// Returns a byte, so the fractional size never exceeds 255.
        /// </summary>
        byte GetFractionalSize(double val, byte maxSize);

        ushort GetIntegralSize(double val);
    }
}
