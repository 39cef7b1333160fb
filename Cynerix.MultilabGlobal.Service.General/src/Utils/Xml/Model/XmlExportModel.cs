/*
 * Defines the XmlSerializer shapes for one exported measurement: measurement fields as child
 * elements, channels holding index/value pairs, and results written entirely as attributes.
 */
using System;
using System.Xml.Serialization;

namespace Cynerix.MultilabGlobal.Service.General.Utils.Xml.Model
{
    [XmlType("Measurement")]
    public class XmlMeasurement
    {
        public int MeasurementId { get; set; }
        /// <summary>
        /// The element is written as "Time" rather than under the property name.
        /// </summary>
        [XmlElement("Time")]
        public DateTime Timestamp { get; set; }
        public String HeatNumber { get; set; }
        public String ErrorCode { get; set; }
        public String Station { get; set; }
        public String Probe { get; set; }

        /// <summary>
        /// With no XML attribute, these arrays are written inside a wrapper element named after the
        /// property.
        /// </summary>
        public XmlChannel[] Channels { get; set; }

        public XmlResult[] Results { get; set; }
    }

    [XmlType("Channel")]
    public class XmlChannel
    {
        [XmlAttribute]
        public int ChannelId { get; set; }
        [XmlAttribute]
        public String Name { get; set; }
        /// <summary>
        /// XmlElement on an array drops the wrapper element, so each value becomes a repeated
        /// ChannelValues element directly inside Channel.
        /// </summary>
        [XmlElement("ChannelValues")]
        public XmlChannelValue[] ChannelValues { get; set; }
    }

    [XmlType("ChannelValue")]
    public class XmlChannelValue
    {
        [XmlAttribute]
        public double Index { get; set; }
        [XmlAttribute]
        public double Value { get; set; }
    }

    [XmlType("Result")]
    public class XmlResult
    {
        [XmlAttribute]
        public String Name { get; set; }
        [XmlAttribute]
        public double Index { get; set; }
        [XmlAttribute]
        public double Value { get; set; }
        [XmlAttribute]
        public String Unit { get; set; }
        [XmlAttribute]
        public String Quality { get; set; }
    }
}
