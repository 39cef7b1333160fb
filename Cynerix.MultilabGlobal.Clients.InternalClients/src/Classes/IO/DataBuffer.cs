namespace Cynerix.MultilabGlobal.Clients.Classes.IO
{
    public class DataBuffer
    {
        /// <summary>
        /// Data is held by reference, so Offset and Length describe the valid slice of a possibly
        /// shared array.
        /// </summary>
        public byte[] Data { get; private set; }
        public int Offset { get; private set; }
        public int Length { get; private set; }
        public DataBuffer(byte[] data, int offset, int length)
        {
            Data = data;
            Offset = offset;
            Length = length;
        }
    }
}
