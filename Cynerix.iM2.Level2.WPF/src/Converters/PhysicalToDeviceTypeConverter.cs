/*
 * Names the device kind of a PhysicalConfiguration, given either as an instance or as a
 * configuration Type. Null, UnsetValue and other input give an empty string. A Type is first
 * turned into an instance with its parameterless constructor, so both kinds of input go through
 * the same chain of type tests. The chain ends in "Physical Device" for any configuration that no
 * earlier test matches.
 */
namespace Cynerix.iM2.Level2.WPF.Converters
{
    using System;
    using System.Windows;
    using Cynerix.iM2.Level2.Entities;
    using Cynerix.iM2.Level2.WPF.Common;

    public class PhysicalToDeviceTypeConverter : ConverterBase
    {
        #region --- Methods ---

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string deviceTypeName = string.Empty;
            if ( (value != null) && (value != DependencyProperty.UnsetValue) )
            {
                if ( (value is PhysicalConfiguration) || (value is Type) )
                {
                    if ( value is Type )
                    {
                        // A SerialConfiguration Type is replaced by SerialNoProtocolConfiguration,
                        // so that type is the one constructed. Activator.CreateInstance throws for
                        // an abstract type or a type without a public parameterless constructor.
                        if ( value.Equals(typeof(SerialConfiguration)) )
                        {
                            value = typeof(SerialNoProtocolConfiguration);
                        }
                        value = (PhysicalConfiguration)Activator.CreateInstance((Type)value);
                    }

                    var physical = (PhysicalConfiguration)value;
                    // The first match wins, so a class that is an instance of several tested types
                    // gets the earliest name; a new type has to be tested before any type it
                    // derives from.
                    if ( physical is TcpIpClientConfiguration )
                    {
                        deviceTypeName = "Tcp-Ip Client";
                    }
                    else if ( physical is TcpIpServerConfiguration )
                    {
                        deviceTypeName = "Tcp-Ip Server";
                    }
                    else if ( physical is TcpIpConfiguration )
                    {
                        deviceTypeName = "Tcp-Ip Device";
                    }
                    else if ( physical is SerialConfiguration )
                    {
                        deviceTypeName = "Serial Device";
                    }
                    else if ( physical is AdsEtherNetIpConfiguration )
                    {
                        deviceTypeName = "EtherNet Ip (Ads)";
                    }
                    else if ( physical is AdsModbusTcpConfiguration )
                    {
                        deviceTypeName = "Modbus Tcp (Ads)";
                    }
                    else if ( physical is AdsProfibusConfiguration )
                    {
                        deviceTypeName = "Profibus (Ads)";
                    }
                    else if ( physical is AdsProfinetConfiguration )
                    {
                        deviceTypeName = "Profinet (Ads)";
                    }
                    else if ( physical is AdsBusConfiguration )
                    {
                        deviceTypeName = "Bus (Ads)";
                    }
                    else if ( physical is BusConfiguration )
                    {
                        deviceTypeName = "Bus";
                    }
                    else if ( physical is HmsProfibusConfiguration )
                    {
                        deviceTypeName = "Profibus (Hms)";
                    }
                    else if (physical is HmsEtherNetIpConfiguration)
                    {
                       deviceTypeName = "EtherNet/IP (Hms)";
                    }
                    else if (physical is HmsAnybusConfiguration)
                    {
                        deviceTypeName = "Anybus (Hms)";
                    }
                    else
                    {
                        deviceTypeName = "Physical Device";
                    }
                }
            }

            return deviceTypeName;
        }

        #endregion
    }
}
