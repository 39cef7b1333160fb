/*
 * Holds the fixed device type string used for cloud communication.
 */
namespace Cynerix.MultilabGlobal.Service.General.Cloud
{
    public static class CloudCommunicationConstants
    {
        public const string DeviceType = "IM2 SensorLab";
    }
}
