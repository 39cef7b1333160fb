using System;
using System.Globalization;
using System.Linq;
using Cynerix.iM2.Level2.Entities;

namespace Cynerix.iM2.Level2.WPF.ValidationRules
{
    /// <summary>
    /// Rejects a listening port of this host that another live TCP/IP server link already listens on.
    /// </summary>
    public class TcpIpServerUniqueHostPortValidationRule : UniqueValueValidationRuleBase<PhysicalConfiguration>
    {
        protected override bool OnValidate(object value, CultureInfo cultureInfo)
        {
            // A text that is no port number fails here (the exception text becomes the message).
            int port = Int32.Parse(Convert.ToString(value, cultureInfo), cultureInfo);

            return RejectInUse(DataSource?.OfType<TcpIpServerConfiguration>(), config => config.Port == port, "The port is already in use.");
        }

        protected override string ProvideDefaultErrorMessage()
        {
            return "The TCP/IP server port must be unique.";
        }
    }
}
