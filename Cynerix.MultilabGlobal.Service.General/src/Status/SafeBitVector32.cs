using System.Collections.Specialized;

namespace Cynerix.MultilabGlobal.Service.General.Status
{
    /// <summary>
    /// A BitVector32 that several threads may read and write: every access takes a lock.
    /// </summary>
    public class SafeBitVector32
    {
        private readonly object _lock = new object();
        private BitVector32 _vector;

        public SafeBitVector32(int data)
        {
            _vector = new BitVector32(data);
        }

        public int this[BitVector32.Section section]
        {
            get { lock (_lock) { return _vector[section]; } }
            set { lock (_lock) { _vector[section] = value; } }
        }

        public int Data
        {
            get { lock (_lock) { return _vector.Data; } }
        }
    }
}
