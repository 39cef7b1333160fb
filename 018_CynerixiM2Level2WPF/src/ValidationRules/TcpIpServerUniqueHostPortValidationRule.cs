using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using Cynerix.iM2.Dal;
using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.WPF.Common;

namespace Cynerix.iM2.Level2.WPF.ValidationRules
{
    /// <summary>
    /// Rejects a listening port of this host that another live TCP/IP server link already listens on.
    /// </summary>
    public class TcpIpServerUniqueHostPortValidationRule : ValidationRuleBase
    {
        /// <summary>
        /// The current physical configuration. Required.
        /// </summary>
        public PhysicalConfiguration Current { get; set; }

        /// <summary>
        /// The data source with the physical configurations. Required.
        /// </summary>
        public ObservableCollection<PhysicalConfiguration> DataSource { get; set; }

        protected override bool OnValidate(object value, CultureInfo cultureInfo)
        {
            // A text that is no port number fails here (the exception text becomes the message).
            int port = Int32.Parse(Convert.ToString(value, cultureInfo), cultureInfo);

            if (DataSource == null || Current == null)
            {
                return true;
            }

            if (DataSource.OfType<TcpIpServerConfiguration>().Any(config => !ReferenceEquals(config, Current)
                && config.ChangeTracker.State != ObjectState.Deleted && config.Port == port))
            {
                throw new ValidationException("The port is already in use.");
            }

            return true;
        }

        protected override string ProvideDefaultErrorMessage()
        {
            return "The TCP/IP server port must be unique.";
        }
    }
}
