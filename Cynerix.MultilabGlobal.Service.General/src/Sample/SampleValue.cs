/*
 * Base type for one channel's reading, with a subclass for each channel type and a factory that
 * picks the subclass from a ChannelType. Value keeps the first non-NaN value assigned in
 * OriginalValue, so later changes to Value can be compared with the first reading. The channel
 * type is fixed by the factory or by a subclass constructor; it has no public setter.
 */
using System;
using Cynerix.MultilabGlobal.Service.General.Channel;
using System.Runtime.Serialization;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using System.Xml.Serialization;

namespace Cynerix.MultilabGlobal.Service.General.Sample
{
    /// <summary>
    /// These attributes list the subclasses so that data-contract and XML serializers can handle
    /// them through a SampleValue reference.
    /// </summary>
    [KnownType(typeof(EmfSampleValue))]
    [KnownType(typeof(TmpSampleValue))]
    [KnownType(typeof(DdlSampleValue))]
    [KnownType(typeof(LancePositionSampleValue))]
    [KnownType(typeof(ChannelType))]
    [XmlInclude(typeof(EmfSampleValue))]
    [XmlInclude(typeof(TmpSampleValue))]
    [XmlInclude(typeof(DdlSampleValue))]
    [XmlInclude(typeof(LancePositionSampleValue))]
    [XmlInclude(typeof(ChannelType))]
    public abstract class SampleValue : DataEntityBase
    {
        private double _value;
        private ChannelType _channelType;
        /// <summary>
        /// NaN means no value has been latched yet.
        /// </summary>
        private double _originalValue = Double.NaN;
        public static readonly double MillivoltNoReadingMaxValue = 21474.83647;
        public static readonly double MillivoltNoReadingMinValue = -21474.83648;

        public double Value
        {
            get { return _value; }
            set
            {
                // The first assignment also sets OriginalValue; later ones leave it alone. For
                // example, setting 5 and then 7 leaves OriginalValue at 5. Assigning NaN latches
                // nothing, so the next value is taken instead.
                _value = value;
                if (Double.IsNaN(this._originalValue))
                    this.OriginalValue = value;
            }
        }

        public double OriginalValue
        {
            get { return _originalValue; }
            set { _originalValue = value; }
        }

        public double VoltageValue { get; set; }

        public ChannelType ChannelType
        {
            get { return _channelType; }
        }


        public Boolean ChannelIsValid { get; set; }

        /// <summary>
        /// Channel types other than these four throw NotImplementedException. The object
        /// initializer writes the private field after the constructor has run.
        /// </summary>
        public static SampleValue NewInstance(ChannelType channelType)
        {
            switch (channelType)
            {
                case ChannelType.Emf:
                    return new EmfSampleValue() { _channelType = channelType };
                case ChannelType.Tmp:
                    return new TmpSampleValue() { _channelType = channelType };
                case ChannelType.Ddl:
                    return new DdlSampleValue() { _channelType = channelType };
                case ChannelType.LancePosition:
                    return new LancePositionSampleValue() { _channelType = channelType};
                default:
                    throw new NotImplementedException("This channel type is not supported.");
              
            }
        }

        /// <summary>
        /// Protected so that subclass constructors can fix their own type, as EmfSampleValue does.
        /// </summary>
        protected void SetChannelType(ChannelType channelType)
        {
            _channelType = channelType;
        }
    }
}
