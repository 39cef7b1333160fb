using System;
using System.Globalization;
using System.Linq;
using Cynerix.iM2.Level2.Entities;

namespace Cynerix.iM2.Level2.WPF.ValidationRules
{
    /// <summary>
    /// Rejects a Profibus node id that another live HMS Profibus module already has.
    /// </summary>
    public class HmsProfibusUniqueNodeIdValidationRule : UniqueValueValidationRuleBase<PhysicalConfiguration>
    {
        protected override bool OnValidate(object value, CultureInfo cultureInfo)
        {
            // A text that is no node id (0..255) fails here (the exception text becomes the message).
            byte nodeId = Byte.Parse(Convert.ToString(value, cultureInfo), cultureInfo);

            return RejectInUse(DataSource?.OfType<HmsProfibusConfiguration>(), config => config.NodeId == nodeId, "The node id is already in use.");
        }

        protected override string ProvideDefaultErrorMessage()
        {
            return "The Profibus node id must be unique.";
        }
    }
}
