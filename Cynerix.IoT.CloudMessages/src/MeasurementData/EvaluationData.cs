using System;

using Cynerix.IoT.CloudMessages.Common;

namespace Cynerix.IoT.CloudMessages.MeasurementData
{

    /// <summary>
    /// Represents one data channel with its last measured value.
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
    public record EvaluationData
    {
        /// <summary>
        /// UTC time of the measurement or data change.
        /// </summary>
        public DateTime                 Timestamp               {get; init;}

        /// <summary>
        /// The name of channel.
        /// </summary>
        public string                   Name                    {get; init;} = string.Empty;

        /// <summary>
        /// The datatype of the channel value.
        /// </summary>
        public ValueDataType            ValueType               {get; init;}

        /// <summary>
        /// The value of the the channel.
        /// </summary>
        /// <remarks>
        /// If <see cref="ValueType"/> is <see cref="ValueDataType.BOOLEAN"/>, this is a value of type bool,
        /// otherwise this is a numeric value (of either type double or long). 
        /// </remarks>
        public object                   Value                   {get; init;}

        /// <summary>
        /// The unit of the process value <see cref="Value"/>.
        /// If no <see cref="Unit"/> and <see cref="Precision"/> is set in <see cref="Value"/> and 
        /// <see cref="Setting"/>, automations of controllers should use <see cref="ValueDataType.PPM"/>
        /// as a default unit.
        /// </summary>
        public Unit?                       Unit                    {get; init;}

        /// <summary>
        /// The precision of the process value <see cref="Value"/>.
        /// </summary>
        public int?                     Precision               {get; init;}

        /// <summary>
        /// The relational operator of the channel, e.g. EQ, LT, GT, NEQ, RELCHANGE, ABSCHANGE.
        /// </summary>
        public string?                  RelationalOperator      {get; init;}

    }
}
