namespace Cynerix.IoT.CloudMessages.SystemHealth;

/// <summary>
/// If overall health status is determined by worker service set that as parameter here. 
/// If overall health status is determined by Log Analytics query result set that as parameter here.
/// </summary>
public record SystemHealthStatusOptions
{
    /// <summary>
    /// Const values are compiled into callers, so changing one requires rebuilding every consumer.
    /// </summary>
    public const string StatusCodeAllGood = "All good!";
    public const string StatusCodeWarning = "Warning";
    public const string StatusCodeError = "Error";
}
