namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
    /// <summary>
    /// Keys of the service's app.config settings.
    /// </summary>
    internal static class ConfigurationKeys
    {
        /// <summary>The TwinCAT boot folder (it holds CurrentConfig.tsm).</summary>
        public const string TWINCATBOOT = "TwinCATBoot";
    }
}
