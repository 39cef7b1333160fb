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
    /// Rejects a Profibus node id that another live HMS Profibus module already has.
    /// </summary>
    public class HmsProfibusUniqueNodeIdValidationRule : ValidationRuleBase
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
            // A text that is no node id (0..255) fails here (the exception text becomes the message).
            byte nodeId = Byte.Parse(Convert.ToString(value, cultureInfo), cultureInfo);

            if (DataSource == null || Current == null)
            {
                return true;
            }

            if (DataSource.OfType<HmsProfibusConfiguration>().Any(config => !ReferenceEquals(config, Current)
                && config.ChangeTracker.State != ObjectState.Deleted && config.NodeId == nodeId))
            {
                throw new ValidationException("The node id is already in use.");
            }

            return true;
        }

        protected override string ProvideDefaultErrorMessage()
        {
            return "The Profibus node id must be unique.";
        }
    }
}
