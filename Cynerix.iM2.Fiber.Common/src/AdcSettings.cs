#region Using

using System;
using System.Collections.Generic;

#endregion

namespace Cynerix.iM2.Fiber.Common
{
    /// <summary>
    /// Enumeration definition for ADC gain settings
    /// </summary>
    public enum AdcGain : byte
    {
        /// <summary>
        /// 2^0
        /// </summary>
        x1 = 0,

        /// <summary>
        /// 2^1
        /// </summary>
        x2 = 1,

        /// <summary>
        /// 2^2
        /// </summary>
        x4 = 2,

        /// <summary>
        /// 2^3
        /// </summary>
        x8 = 3,

        /// <summary>
        /// 2^4
        /// </summary>
        x16 = 4,

        /// <summary>
        /// 2^5
        /// </summary>
        x32 = 5,

        /// <summary>
        /// 2^6
        /// </summary>
        x64 = 6,

        /// <summary>
        /// 2^7
        /// </summary>
        x128 = 7
    }

    /// <summary>
    /// Provides a convenience extensions for <see cref="AdcGain"/> enum
    /// </summary>
    public static class AdcGainExtension
    {
        /// <summary>
        /// Gets the multiplier. <b>Note:</b> Hard rounding of 2^input
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns>Signal multiplier or integer 2^input</returns>
        public static int GetMultiplier(this AdcGain input)
        {
            // Each step doubles the gain, so x16 (4) gives 2^4 = 16. Math.Pow returns a double,
            // and the cast truncates it. A value outside 0..7 cast to AdcGain still yields
            // 2^value, up to 2^255, where the cast result is undefined.
            return (int)Math.Pow(2, (byte)input);
        }        
    }
	
	/// <summary>
    /// Enumeration definition for TIA gain settings
    /// </summary>
    /// <remarks>
    /// <b>Attention:</b>Enumeration converts to integer names by 
    ///            dy default so that they could be sorted.
    ///            However, since the ADC is expecting a byte array
    ///            we have to convert the command to a byte array
    ///            see more: http://stackoverflow.com/questions/474179/enumerate-an-enum-with-begins-with
    /// </remarks>
    public enum TiaGain : byte
    {
        /// <summary>
        /// Gain of 1M in firmware set to 2 or 2^2
        /// </summary>
        _1M = 0,

        /// <summary>
        /// Gain of 10M in firmware set to 3  or 2^3
        /// </summary>
        _10M = 1,

        /// <summary>
        /// Gain of 100M in firmware set to 4 or 2^4
        /// </summary>
        _100M = 2,

        /// <summary>
        /// Gain of 1G in firmware set to 5 or 2^5
        /// </summary>
        _1G = 3
    }

    /// <summary>
    /// Enumeration definition for ADC analog inputs
    /// </summary>
    public enum InputChannel : byte
    {
        /// <summary>
        /// ADC input Channel 1
        /// </summary>
        AIN1 = 0,

        /// <summary>
        /// ADC input Channel 2
        /// </summary>
        AIN2 = 1,

        /// <summary>
        /// ADC Internal temperature
        /// </summary>
        InternalTemperatureCell = 6,

        /// <summary>
        /// Internal board voltage monitor
        /// </summary>
        InternalVoltageMonitor = 7
    }

    /// <summary>
    /// GetSamplingFreq parses the frequency out of each member name, so renaming a member changes
    /// the returned frequency. A name needs a leading '_', '_' for a decimal point, and at most one
    /// trailing letter.
    /// </summary>
    public enum AdcSampleRate : byte
    {
        /// <summary>
        /// The byte values are register codes and differ from the frequency, so reordering or
        /// renumbering members changes what is sent.
        /// </summary>
        _470 = 0x01,
        
        _242 = 0x02,
        
        _123 = 0x03,
        
        _62 = 0x04,

        _50 = 0x05,
        
        _39 = 0x06,
        
        /// <summary>
        /// "_33_2" parses as 33.2.
        /// </summary>
        _33_2 = 0x07,
        
        _19_6 = 0x08,
        
        /// <summary>
        /// Experimental scan rate --> see CSBIM2-271
        /// </summary>
        _16_7a = 0x09,

        /// <summary>
        /// "_16_7b" drops its trailing letter and gives 16.7, the same as _16_7a, so the frequency
        /// alone cannot tell the two apart.
        /// </summary>
        _16_7b = 0x0A,
        
        _12_5 = 0x0B,

        _10_0 = 0x0C,

        _8_33 = 0x0D,

        _6_25 = 0x0E,

        _4_17 = 0x0F,
    }

    /// <summary>
    /// Provides an extension GetSamplingFreq() for <see cref="AdcSampleRate"/> enum
    /// </summary>
    public static class AdcSampleRateExtension
    {
        /// <summary>
        /// Gets the sampling frequency rounded to three decimal places. <b>Note:</b> Hard rounding
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns>Hard rounding of sampling frequency to three decimal places</returns>
        /// <exception cref="System.ArgumentNullException">if a null or empty value is provided</exception>
        /// <exception cref="System.FormatException">The argument does not start with the required "_"(underscore) 
        /// character</exception>
        public static double GetSamplingFreq(this AdcSampleRate input)
        {
            //Get the name of the enum
            String name = Enum.GetName(typeof(AdcSampleRate), input);

            //Check the value for validity
            if (name == null || name.Length < 1)
            {
                // Enum.GetName returns null for a byte with no defined member, for example
                // (AdcSampleRate)0. That case is reported here as a null argument.
                throw new ArgumentNullException("input");
            }

            //First character should be an underscore 
            if (name[0] != '_')
            {
                // This fires only for a member whose name lacks the leading '_', since every
                // member shown has one.
                throw new FormatException("Enum value should start with '_' (an underscore)");
            }

            //Remove the starting _
            name = name.Remove(0, 1);

            //Replace the "_" the a decimal point
            name = name.Replace("_", System.Globalization.NumberFormatInfo.InvariantInfo.NumberDecimalSeparator);

            //Attempt to remove a trailing A or B to the enum if it exists            
            if (name.Length > 0)
            {
                // Only one trailing letter is removed, so a name ending in two letters makes
                // Double.Parse throw FormatException.
                if (Char.IsLetter(name[name.Length - 1]))
                {
                    // Parsing with InvariantInfo keeps '.' as the decimal point under any machine
                    // culture, matching the separator inserted above.
                    name = name.Remove(name.Length - 1, 1);
                }
            }

            //Convert the string to a double
            return Double.Parse(name, 
                System.Globalization.NumberFormatInfo.InvariantInfo);
        }
    }
}
