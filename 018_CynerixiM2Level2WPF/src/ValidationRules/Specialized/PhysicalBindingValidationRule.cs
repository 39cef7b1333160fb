using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using Cynerix.iM2.Dal;
using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.WPF.Common;

namespace Cynerix.iM2.Level2.WPF.ValidationRules.Specialized
{
    /// <summary>
    /// Checks the physical link chosen for a channel: one must be chosen, and no other live channel may already
    /// send the same telegram on the same event over that link (it would go out twice).
    /// </summary>
    public class PhysicalBindingValidationRule : ValidationRuleBase
    {
        /// <summary>
        /// The current channel configuration. Required.
        /// </summary>
        public ChannelConfiguration Current { get; set; }

        /// <summary>
        /// The data source with the channel configurations. Required.
        /// </summary>
        public ObservableCollection<ChannelConfiguration> DataSource { get; set; }

        protected override bool OnValidate(object value, CultureInfo cultureInfo)
        {
            var physical = value as PhysicalConfiguration;
            if (physical == null)
            {
                throw new ArgumentException("A physical configuration must be selected.", "value");
            }

            if (DataSource == null || Current == null)
            {
                return true;
            }

            if (DataSource.Any(channel => !ReferenceEquals(channel, Current) && channel.ChangeTracker.State != ObjectState.Deleted
                && ReferenceEquals(channel.PhysicalConfiguration, physical) && ReferenceEquals(channel.Telegram, Current.Telegram)
                && channel.WhenToSendOutTelegram == Current.WhenToSendOutTelegram))
            {
                throw new ValidationException("This telegram is already sent on this event over this physical configuration.");
            }

            return true;
        }

        protected override string ProvideDefaultErrorMessage()
        {
            return "The channel must be bound to a physical configuration.";
        }
    }
}
