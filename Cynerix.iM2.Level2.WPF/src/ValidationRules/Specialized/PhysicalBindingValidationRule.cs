using System;
using System.Globalization;
using Cynerix.iM2.Level2.Entities;

namespace Cynerix.iM2.Level2.WPF.ValidationRules.Specialized
{
    /// <summary>
    /// Checks the physical link chosen for a channel: one must be chosen, and no other live channel may already
    /// send the same telegram on the same event over that link (it would go out twice).
    /// </summary>
    public class PhysicalBindingValidationRule : UniqueValueValidationRuleBase<ChannelConfiguration>
    {
        protected override bool OnValidate(object value, CultureInfo cultureInfo)
        {
            var physical = value as PhysicalConfiguration;
            if (physical == null)
            {
                throw new ArgumentException("A physical configuration must be selected.", "value");
            }

            return RejectInUse(DataSource, channel => ReferenceEquals(channel.PhysicalConfiguration, physical) && ReferenceEquals(channel.Telegram, Current.Telegram)
                && channel.WhenToSendOutTelegram == Current.WhenToSendOutTelegram, "This telegram is already sent on this event over this physical configuration.");
        }

        protected override string ProvideDefaultErrorMessage()
        {
            return "The channel must be bound to a physical configuration.";
        }
    }
}
