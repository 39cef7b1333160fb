using Cynerix.iM2.Wireless.CommandParser.Interfaces;
using Cynerix.iM2.Wireless.CommandParser.Utils;

namespace Cynerix.iM2.Wireless.CommandParser.Argument
{
    /// <summary>Power usage related setting.</summary>
    public class PowerSetting : IBitConverter
    {
        /// <summary>Gets the timeout from entering standby mode or temperature sleep to time turning off.</summary>
        /// <remarks>Value is written into non volatile storage and takes effect well beyond property change confirmation. The current
        /// timer aspect in ModuleStatus has an independent counter and has no fixed relation to SleepTimeout.</remarks>
        /// <value>The timeout for going to sleep after standby mode. Defines the start time for a module powering off.</value>
        public byte ModuleSleepTimeout { get; private set; }

        /// <summary>Gets the motion detection setting.</summary>
        /// <value>The motion detection.</value>
        public MotionDetectionSetting MotionDetection { get; private set; }

        /// <summary>Gets the width of the threshold.</summary>
        /// <value>The width of the threshold.</value>
        public byte ThresholdWidth { get; private set; }

        /// <summary>Gets the power threshold mode setting.</summary>
        /// <value>The power threshold mode setting.</value>
        public ActivityThresholdSetting ActivityThreshold { get; private set; }

        /// <summary>Initializes a new instance of the <see cref="PowerSetting"/> class.</summary>
        /// <param name="moduleSleepTimeout">The sleep timeout.</param>
        /// <param name="motionDetection">The motion detection setting.</param>
        /// <param name="thresholdWidth">Width of the threshold.</param>
        /// <param name="activityThreshold">The power threshold mode.</param>
        public PowerSetting(byte moduleSleepTimeout, MotionDetectionSetting motionDetection, byte thresholdWidth, ActivityThresholdSetting activityThreshold)
        {
            ModuleSleepTimeout = moduleSleepTimeout;
            MotionDetection = motionDetection;
            ThresholdWidth = thresholdWidth;
            ActivityThreshold = activityThreshold;
        }

        /// <summary>Gets the settings converted to a byte array.</summary>
        /// <returns>the settings as byte array</returns>
        public byte[] GetBytes()
        {
            // Layout is 7 bytes: sleep timeout, two motion detection bytes, threshold width, then
            // three activity threshold bytes. MotionDetection and ActivityThreshold must not be
            // null.
            return ByteArray.Create(
                // ModuleSleepTimeout
                      ByteArray.ToArray(ModuleSleepTimeout)
                // MotionDetection
                    , MotionDetection.GetBytes()
                // ThresholdWidth
                    , ByteArray.ToArray(ThresholdWidth)
                // ActivityThreshold
                    , ActivityThreshold.GetBytes()
                    );
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return string.Format(
                "[ModuleSleepTimeout:{0};MotionDetection:{1};ThresholdWidth:{2};ActivityThreshold:{3};]",
                ModuleSleepTimeout, MotionDetection, ThresholdWidth, ActivityThreshold);
        }

        #region MotionDetectionSetting

        /// <summary>
        /// Detailed motion detection sub settings.
        /// </summary>
        public class MotionDetectionSetting : IBitConverter
        {
            /// <summary>Gets the number of samples required to exceed the threshold.</summary>
            /// <value>The samples.</value>
            public byte Samples { get; private set; }

            /// <summary>Gets the time to perform all deformation samples.</summary>
            /// <value>The time.</value>
            public byte Time { get; private set; }

            /// <summary>Initializes a new instance of the <see cref="MotionDetectionSetting"/> class.</summary>
            /// <param name="samples">The samples.</param>
            /// <param name="time">The time.</param>
            public MotionDetectionSetting(byte samples, byte time)
            {
                Samples = samples;
                Time = time;
            }

            /// <summary>Gets the settings converted to a byte array.</summary>
            /// <returns>the settings as byte array</returns>
            public byte[] GetBytes()
            {
                // Order is samples then time.
                return new[]{Samples, Time};
            }

            /// <inheritdoc />
            public override string ToString()
            {
                return string.Format("[Samples:{0};Time:{1};]", Samples, Time);
            }
        }
        #endregion
        #region ActivityThresholdSetting

        /// <summary>Contains threshold setting depending on activity state or state of module.</summary>
        public class ActivityThresholdSetting : IBitConverter
        {
            /// <summary>Gets the motion detection in 256m bit</summary>
            /// <value>The motion detection.</value>
            public byte MotionDetection { get; private set; }

            /// <summary>Gets the standby in 256m bit</summary>
            /// <value>The standby.</value>
            public byte Standby { get; private set; }

            /// <summary>Gets the normal in 256m bit</summary>
            /// <value>The normal.</value>
            public byte Normal { get; private set; }

            /// <summary>Initializes a new instance of the <see cref="ActivityThresholdSetting" /> class.</summary>
            /// <param name="motionDetection">The motion detection.</param>
            /// <param name="standby">The standby.</param>
            /// <param name="normal">The normal.</param>
            public ActivityThresholdSetting(byte motionDetection, byte standby, byte normal)
            {
                MotionDetection = motionDetection;
                Standby = standby;
                Normal = normal;
            }

            /// <summary>Gets the settings converted to a byte array.</summary>
            /// <returns>the settings as byte array</returns>
            public byte[] GetBytes()
            {
                // Order is motion detection, standby, normal, and the module reads the bytes in
                // that order.
                return new[]
                       {
                           MotionDetection,
                           Standby,
                           Normal
                       };
            }

            /// <inheritdoc />
            public override string ToString()
            {
                return string.Format("[MotionDetection:{0};Standby:{1};Normal:{2};]", MotionDetection, Standby, Normal);
            }
        }
        #endregion
    }
}
