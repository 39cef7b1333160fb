namespace Cynerix.MultilabGlobal.Service.General.DataEntities.Base
{
    /// <summary>
    /// Base class for an Application configuration.
    /// </summary>
    public abstract class ApplicationConfigurationBase : DataEntityBase
    {
        #region Fields
        /// <summary>
        /// The property below raises a change notification only when the reference actually
        /// changes.
        /// </summary>
        private ApplicationDisplayConfiguration _applicationDisplayConfiguration;

        /// <summary>
        /// Gets or sets the application display configuration.
        /// </summary>
        /// <value>The application display configuration.</value>
        public ApplicationDisplayConfiguration ApplicationDisplayConfiguration
        {
            get { return _applicationDisplayConfiguration; }
            set
            {
                // Comparison is by reference unless the type overloads !=, so assigning the same
                // instance again raises no notification.
                if (_applicationDisplayConfiguration != value)
                {
                    _applicationDisplayConfiguration = value;
                    // The property name string must match the property name exactly for bound
                    // listeners to react.
                    OnPropertyChanged("ApplicationDisplayConfiguration");
                }
            }
        }
        #endregion Fields
    }
}
