using System;
using System.Linq;

namespace Cynerix.MultilabGlobal.Service.General.Beckhoff
{
    /// <summary>
    /// This structure is used for a large amount of data that is exchanged between plc and pc<br />
    /// all data is directly accessibly in a struct
    /// </summary>
    public struct TimeAwareSample
    {
        /// <summary>
        /// Local time, when the sample was masured
        /// </summary>
        public DateTime SampleTime
        {
            get;
            set;
        }

        /// <summary>
        /// time since 1.1.1970, UTC time to make independet from timezone
        /// </summary>
        public int Timestamp
        {
            get;
            set;
        }

        /// <summary>
        /// first channel measuring values
        /// </summary>
        public int ResistanceChannel0
        {
            get;
            set;
        }

        /// <summary>
        /// first channel measuring values
        /// </summary>
        public double TemperatureChannel0
        {
            get;
            set;
        }

        /// <summary>
        /// first channel measuring values
        /// </summary>
        public double VoltageChannel0
        {
            get;
            set;
        }

        /// <summary>
        /// second channel measuring values
        /// </summary>
        public int ResistanceChannel1
        {
            get;
            set;
        }

        /// <summary>
        /// second channel measuring values
        /// </summary>
        public double TemperatureChannel1
        {
            get;
            set;
        }

        /// <summary>
        /// second channel measuring values
        /// </summary>
        public double VoltageChannel1
        {
            get;
            set;
        }

        /// <summary>
        /// position of the lance (z axis)
        /// </summary>
        public double LancePosition
        {
            get;
            set;
        }

        /// <summary>
        /// calculates a static size of plc representation of this structure
        /// </summary>
        /// <returns>Size in bytes</returns>
        public static int GetPlcStructSize()
        {
            // This fixed byte count must be kept in step with the controller's layout of the
            // structure, and changed whenever a field is added or resized.
            return 52;
        }
    }
}
