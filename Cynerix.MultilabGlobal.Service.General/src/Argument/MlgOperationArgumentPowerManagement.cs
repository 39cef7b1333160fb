using Cynerix.MultilabGlobal.Service.General.Place;
using System;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Arguments are handed over to the operation WritePowerManagmentConfiguration
    /// The default Valid range is documented in the drawing but only Display saver time and Keep alive time
    /// are checked in the MEAS instance operation.
    /// </summary>
    public class MlgOperationArgumentPowerManagement : MlgOperationArgumentPlaceBase
    {
        /// <summary>
        /// Gets or sets the overall time in seconds to wait for power down the module
        /// Value Range: 50...254
        /// Set to "0" to disable module sleep
        /// </summary>
        public Byte DisplayBrightnessTimeout { get; set; }

        /// <summary>
        /// Gets or sets the overall time in seconds to wait for power down the module
        /// Value Range: 50...254
        /// Set to "0" to disable module sleep
        /// </summary>
        public Byte ModuleSleepTimeout { get; set; }

        /// <summary>
        /// Gets or sets the the samples to average
        /// Value Range: 5...50
        /// </summary>
        public Byte MotionDetectionSamples { get; set; }

        /// <summary>
        /// Gets or sets a time in milliseconds to acquire the motion samples
        /// Value Range: 1...254
        /// </summary>
        public Byte MotionDetectionTime { get; set; }

        /// <summary>
        /// Gets or sets the average of last 10 samples - value need not be updated
        /// Value Range: 1...254
        /// Can be used to set a fine tuning tweak (see drawing)
        /// </summary>
        public Byte ThresholdWidth { get; set; }

        /// <summary>
        /// Gets or sets the corresponds to motion detection level
        /// Value Range: 1...254
        /// </summary>
        public Byte ActivityThresholdMotionDetection { get; set; }

        /// <summary>
        /// Gets or sets the corresponds to standby level
        /// Value Range: 1...254
        /// </summary>
        public Byte ActivityThresholdStandby { get; set; }

        /// <summary>
        /// Gets or sets the corresponds to normal level
        /// Value Range: 1...254
        /// </summary>
        public Byte ActivityThresholdNormal { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether see drawing
        /// </summary>
        public bool EnableFakeSleep { get; set; }

        /// <summary>
        /// Gets or sets the overall time in seconds to wait for DisplaySaver
        /// Value Range: 50...254
        /// Set to "0" to disable module sleep
        /// </summary>
        public Byte DisplaySaverTime { get; set; }

        /// <summary>
        /// Gets or sets the to prevent wireless instruments to go to sleep
        /// and power down the display this is required
        /// If 0 is set than the application will be responsible for that!
        /// In any other case the Firmware will keep the instrument alive
        /// and free from sleep.
        /// </summary>
        public Byte KeepAliveTime { get; set; }
    }
}
