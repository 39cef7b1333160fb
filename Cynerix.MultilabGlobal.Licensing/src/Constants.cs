/*
 * Holds the storage folder; SensorlabLicenseManager's parameterless constructor places
 * Sensorlab.lic inside it.
 */
namespace Cynerix.MultilabGlobal.Licensing
{
    public static class Constants
    {
        public static string StorageFolder = @"C:\MLG\";
    }
}
