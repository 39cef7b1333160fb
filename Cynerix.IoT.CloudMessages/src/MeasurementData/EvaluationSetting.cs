using System;

using Cynerix.IoT.CloudMessages.Common;

namespace Cynerix.IoT.CloudMessages.MeasurementData
{
    /// <summary>
    /// Represents the configuration data of an alarm (typically),
    /// i.e. what triggers it and under what circumstances the device may invoke it.
    /// </summary>
    /// <remarks>
    /// The type of the <see cref="Value"/> property depends on the value of <see cref="ValueType"/>:
    /// 
    /// Type                ValueType                   AssociatedType
    /// -----------------   -------------------------   -----------------------------------
    /// Signed/Unsigned     <see cref="ValueDataType.NUMERIC"/>         <see cref="long"/> or <see cref="Double"/>
    /// Boolean             <see cref="ValueDataType.BOOLEAN"/>         <see cref="bool"/>
    /// ProcessValue<float> <see cref="ValueDataType.NUMERIC"/>         <see cref="float"/>
    /// ProcessValue<double><see cref="ValueDataType.NUMERIC"/>         <see cref="Double"/>
    /// 
    /// </remarks>
    public record EvaluationSetting
    {
        /// <summary>
        /// The name of the watchdog.
        /// </summary>
        public   string         Name                    {get; init;} = string.Empty;

        /// <summary>
        /// The datatype of the channel value.
        /// </summary>
        public   ValueDataType  ValueType               {get; init;}

        /// <summary>
        /// The value of the limit for channel (channel has name <see cref="Name"/>).
        /// </summary>
        public   object         Value                   {get; init;}

        /// <summary>
        /// The unit of the value <see cref="Value"/>.
        /// If no unit is set here, the <see cref="Unit"/> of the associated 
        /// <see cref="ChannelSetup.Unit"/> is set.
        /// </summary>
        public   Unit?          Unit                    {get; init;}

        /// <summary>
        /// The precision of the value <see cref="Value"/>.
        /// If no precision is set here, the <see cref="Precision"/> of the associated 
        /// <see cref="ChannelSetup.Precision"/> is set.
        /// </summary>
        public   int?           Precision               {get; init;}
    }
}
