using Cynerix.MultilabGlobal.Service.General.Enums;

namespace Cynerix.MultilabGlobal.Service.General.QuikTap
{
    /// <summary>
    /// Holds the state of a running QuikTap measurement (probe type, row number,
    /// row counter and number of drops).
    /// 
    /// It is a singleton such that the values can be read by further processes
    /// such as the measuring database. 
    /// </summary>
    public class QuikTapDataStore
    {
        /// <summary>
        /// Private so that Instance is the only way to obtain the shared store.
        /// </summary>
        private QuikTapDataStore()
        {
        }

        /// <summary>
        /// One lock guards both the lazy creation of the instance and every setter.
        /// </summary>
        private static object _lock = new object();

        private static QuikTapDataStore _instance;

        private ProbeTypeChar _probeType;
        /// <summary>
        /// Null means the value has not been set for the current measurement.
        /// </summary>
        private byte? _rowNumber;
        private int? _rowCounter;
        private short? _numberOfDrops;

        public static QuikTapDataStore Instance
        {
            get
            {
                lock (_lock)
                {
                    // Creation happens under the lock, so concurrent first calls still share one
                    // instance.
                    return _instance ?? (_instance = new QuikTapDataStore());
                }
            }
        }

        public ProbeTypeChar ProbeType
        {
            get
            {
                // Getters read without taking the lock; only writes are serialized.
                return _probeType;
            }
            set
            {
                lock (_lock)
                {
                    _probeType = value;
                }
            }
        }

        public byte? RowNumber
        {
            get
            {
                return _rowNumber;
            }
            set
            {
                lock (_lock)
                {
                    _rowNumber = value;
                }
            }
        }

        public int? RowCounter
        {
            get
            {
                return _rowCounter;
            }
            set
            {
                lock (_lock)
                {
                    _rowCounter = value;
                }
            }
        }

        public short? NumberOfDrops
        {
            get
            {
                return _numberOfDrops;
            }
            set
            {
                lock (_lock)
                {
                    _numberOfDrops = value;
                }
            }
        }
    }
}
