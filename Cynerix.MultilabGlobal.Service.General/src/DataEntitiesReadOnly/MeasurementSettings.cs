using System;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.DataEntitiesReadOnly;

namespace Cynerix.MultilabGlobal.Service.General.DataEntitiesReadOnly
{
    /// <summary>
    /// A holder for measurement settings
    /// </summary>
    public class MeasurementSettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MeasurementSettings"/> class.
        /// </summary>
        /// <param name="created">The created.</param>
        /// <param name="generalParameters">The general parameters.</param>
        /// <param name="applicationParameters">The application parameters.</param>
        /// <param name="applicationType">The application type.</param>
        /// <param name="stationName">Name of the station.</param>
        public MeasurementSettings(DateTime created, ParameterInformation[] generalParameters, ParameterInformation[] applicationParameters, ApplicationType applicationType, string stationName)
        {
            // The arrays are stored by reference, so changes made by the caller to their elements
            // remain visible through this object.
            Created = created;
            GeneralParameters = generalParameters;
            ApplicationParameters = applicationParameters;
            ApplicationType = applicationType;
            StationName = stationName;
        }

        /// <summary>
        /// Gets the created.
        /// </summary>
        /// <value>The created.</value>
        public DateTime Created { get; }

        /// <summary>
        /// Gets the general parameters.
        /// </summary>
        /// <value>The general parameters.</value>
        public ParameterInformation[] GeneralParameters { get; }

        /// <summary>
        /// Gets the application parameters.
        /// </summary>
        /// <value>The application parameters.</value>
        public ParameterInformation[] ApplicationParameters { get; }

        /// <summary>
        /// Gets the type of the application.
        /// </summary>
        /// <value>The type of the application.</value>
        public ApplicationType ApplicationType { get; }

        /// <summary>
        /// Gets the name of the station.
        /// </summary>
        /// <value>The name of the station.</value>
        public string StationName { get; }
    }
}
