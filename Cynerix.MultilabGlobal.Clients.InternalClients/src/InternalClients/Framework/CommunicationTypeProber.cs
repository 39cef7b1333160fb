using Cynerix.MultilabGlobal.Service.General.Enums;

namespace Cynerix.MultilabGlobal.Clients.InternalClients.Framework
{
    /// <summary>
    /// Tells the channel of a sender: bus senders carry it in their CommunicationType property.
    /// </summary>
    public sealed class CommunicationTypeProber
    {
        /// <summary>
        /// Unknown for a target without a CommunicationType property.
        /// </summary>
        public CommunicationType GetCommunicationType(object target)
        {
            var property = target?.GetType().GetProperty("CommunicationType");
            return property != null && property.PropertyType == typeof(CommunicationType) ? (CommunicationType)property.GetValue(target) : CommunicationType.Unknown;
        }
    }
}
