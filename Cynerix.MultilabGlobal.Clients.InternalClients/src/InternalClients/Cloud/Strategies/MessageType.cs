/*
 * Categories of cloud message that a strategy can be asked to send.
 */
namespace Cynerix.MultilabGlobal.Clients.InternalClients.Cloud.Strategies
{
    public enum MessageType
    {
        Measurement,
        SystemHealth,
        HeatNumberUpdate
    }
}
