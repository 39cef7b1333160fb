using Cynerix.MultilabGlobal.Service.General.State;

namespace Cynerix.MultilabGlobal.Service.General.Beckhoff
{
    /// <summary>
    /// Structure representing a sample read from PLC
    /// </summary>
    public struct BeckhoffSample
    {
        /// <summary>
        /// Getter and Setter of the sample channel number
        /// </summary>
        public int ChannelNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Samples Timestamp
        /// </summary>
        public int Timestamp
        {
            get;
            set;
        }

        /// <summary>
        /// Resistance in ohm
        /// </summary>
        public double Resistance
        {
            get;
            set;
        }

        /// <summary>
        /// Temperature in K
        /// </summary>
        public double Temperature
        {
            get;
            set;
        }

        /// <summary>
        /// DDl Voltage in mV
        /// </summary>
        public double Voltage
        {
            get;
            set;
        }

        /// <summary>
        /// Sample State
        /// </summary>
        public TmpSampleState State
        {
            get;
            set;
        }

        /// <summary>
        /// Flag indicating if the read sample is valid or no
        /// </summary>
        public bool IsValid
        {
            get;
            set;
        }

        /// <summary>
        /// Settings of the Sample
        /// </summary>
        public ushort Settings
        {
            get;
            set;
        }

        /// <summary>
        /// Overriding Base Method for Equal
        /// and compare only channel number in context of the compare of two samples
        /// </summary>
        /// <param name="obj">Object to compare</param>
        /// <returns>if samples are equal or not</returns>
        public override bool Equals(object obj)
        {
            // The check against null is made before the cast, so null is never equal to a sample.
            if (obj == null)
            {
                return false;
            }

            BeckhoffSample sample;
            // Boxed values of any other type give null here and so compare unequal.
            var standardSample = obj as BeckhoffSample?;
            if (standardSample != null)
            {
                sample = (BeckhoffSample)standardSample;
            }
            else
            {
                return false;
            }

            // Samples count as equal when their channel numbers match, even if their values or
            // timestamps differ. A hash set or dictionary therefore keeps only one sample per
            // channel.
            return (ChannelNumber == sample.ChannelNumber);
        }

        /// <summary>
        /// Overriding Base Method for HashCode
        /// </summary>
        /// <returns>Hashcode</returns>
        public override int GetHashCode()
        {
            // The hash uses only the channel number, to stay consistent with Equals.
            return this.ChannelNumber.GetHashCode();
        }
    }
}
