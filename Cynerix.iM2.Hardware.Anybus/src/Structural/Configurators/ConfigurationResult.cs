namespace Cynerix.iM2.Hardware.Anybus.Structural.Configurators
{
    /// <summary>
    /// Represents the result of a specific configuration. This includes the current configuration value as well as if the configuration process failed. Failing means that the actual value does not correspond to the value which the user is trying to configure.
    /// </summary>
    internal struct ConfigurationResult<TValue>
    {
        /// <summary>
        /// Failed is true when the value read back differs from the value requested. CurrentValue
        /// holds what the module actually reports.
        /// </summary>
        public ConfigurationResult(bool failed, TValue currentValue)
        {
            Failed = failed;
            CurrentValue = currentValue;
        }

        /// <summary>
        /// Gets if the actual value does not correspond to the value which the user is trying to configure.
        /// </summary>
        public bool Failed { get; }

        /// <summary>
        /// Gets the configuration result value.
        /// </summary>
        public TValue CurrentValue { get; }
    }
}
