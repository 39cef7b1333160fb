/*
 * Builds a one-line summary of a PhysicalConfiguration's connection settings. It tests the runtime
 * type in a fixed order and calls the private GetDescription overload that matches. Serial
 * summaries include a protocol name produced by ProtocolToDisplayStringConverter. Null,
 * UnsetValue, other types and configurations that match no branch give an empty string.
 */
namespace Cynerix.iM2.Level2.WPF.Converters
{
    using System;
    using System.Windows;
    using Cynerix.iM2.Level2.Entities;
    using Cynerix.iM2.Level2.PhysicalLayer.Hms;
    using Cynerix.iM2.Level2.WPF.Common;

    public class PhysicalToDescriptionConverter : ConverterBase
    {
        #region --- Methods ---

        public override object Convert(object value,
                                       Type targetType,
                                       object parameter,
                                       System.Globalization.CultureInfo culture)
        {
            string description = string.Empty;
            if ( (value != null) && (value != DependencyProperty.UnsetValue) )
            {
                if ( value is PhysicalConfiguration )
                {
                    var physical = (PhysicalConfiguration)value;
                    // The first matching test wins, so when a configuration is an instance of more
                    // than one listed type, the earliest test decides the text. Each cast selects
                    // its overload at compile time by the cast type.
                    if ( physical is TcpIpServerConfiguration )
                    {
                        description = this.GetDescription((TcpIpServerConfiguration)physical, culture);
                    }
                    else if ( physical is TcpIpConfiguration )
                    {
                        description = this.GetDescription((TcpIpConfiguration)physical, culture); ;
                    }
                    else if ( physical is SerialConfiguration )
                    {
                        description = this.GetDescription((SerialConfiguration)physical, culture);
                    }
                    else if ( physical is AdsBusConfiguration )
                    {
                        description = this.GetDescription((AdsBusConfiguration)physical, culture);
                    }
                    else if ( physical is HmsProfibusConfiguration )
                    {
                        description = this.GetDescription((HmsProfibusConfiguration)physical, culture);
                    }
                    else if ( physical is HmsEtherNetIpConfiguration )
                    {
                        description = this.GetDescription((HmsEtherNetIpConfiguration)physical, culture);
                    }
                    else if ( physical is HmsAnybusConfiguration )
                    {
                        description = this.GetDescription((HmsAnybusConfiguration)physical, culture);
                    }
                }
            }

            return description;
        }

        private string GetDescription(TcpIpConfiguration config, System.Globalization.CultureInfo culture)
        {
            return string.Format("IP={0}, Port={1}", config.IP, config.Port);
        }

        /// <summary>
        /// Shows only the port, e.g. "Port=502".
        /// </summary>
        private string GetDescription(TcpIpServerConfiguration config, System.Globalization.CultureInfo culture)
        {
            return string.Format("Port={0}", config.Port);
        }

        private string GetDescription(SerialConfiguration config, System.Globalization.CultureInfo culture)
        {
            var protocolConverter = new ProtocolToDisplayStringConverter();
            // The protocol converter is called with no target type or parameter; a protocol id of
            // StxEtx on port COM1 yields "Port=COM1, Protocol=Stx Etx", and a null id makes that
            // converter return an empty string.
            object protocolDescription = protocolConverter.Convert(config.GetProtocolId(), null, null, culture);
            return string.Format("Port={0}, Protocol={1}", config.PortName, protocolDescription);
        }

        private string GetDescription(AdsBusConfiguration config, System.Globalization.CultureInfo culture)
        {
            // Format item 1 is used twice, once in decimal and once in hex; for example, an
            // IndexGroup of 16416 gives "IndexGroup=16416 [0x4020]".
            return string.Format("AdsPort={0}, IndexGroup={1} [0x{1:X}]", config.AdsPort, config.IndexGroup);
        }

        private string GetDescription(HmsProfibusConfiguration config, System.Globalization.CultureInfo culture)
        {
            // Type is cast to HmsProfibusType so the enum member name is printed; a number with no
            // member still prints as digits.
            return string.Format("Port={0}, NodeId={1}, Type={2}", config.PortName, config.NodeId, (HmsProfibusType)config.Type);
        }

        private string GetDescription(HmsEtherNetIpConfiguration config, System.Globalization.CultureInfo culture)
        {
            // The port name is printed under the label "Port", next to the IP address.
            return string.Format("IP={0}, Port={1}", config.IPAddress, config.PortName);
        }

        private string GetDescription(HmsAnybusConfiguration config, System.Globalization.CultureInfo culture)
        {
            return string.Format("Port={0}", config.PortName);
        }

        #endregion
    }
}
