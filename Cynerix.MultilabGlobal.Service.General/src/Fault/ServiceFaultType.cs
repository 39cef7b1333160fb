/*
 * Names the kinds of failure a service reports, numbered implicitly in declaration order. The
 * blank lines between members do not change the numbering.
 */
using System.ServiceModel;

namespace Cynerix.MultilabGlobal.Service.General.Fault
{
    /// <summary>
    /// Implicit values from UnhandledException 0. Inserting a member renumbers all later ones;
    /// DispatchCustomerInfoChangedFailure is currently 15.
    /// </summary>
    public enum ServiceFaultType
    {
        UnhandledException = 0,
        NoProbeAllowed,
        ActivateSetFailure,
        WaitForIdleFailure,
        StopDataAcquisitionFailure,
        CacheSettingsFailure,
        CompareConfigurationsFailure,
        CompareProfibusStationIdFailure,
        ResetDataAcquisitionFailure,
        ConfigureAdcFailure,

        DispatchPlaceConfigurationChangedFailure,

        ConfigureBathLevelFailure,

        DispatchDisplaySettingsFailure,

        ConfigureLanSettingsFailure,

        UnsuportedModule,

        DispatchCustomerInfoChangedFailure,

        /// <summary>
        /// Recoverable is 16 and Unrecoverable is 17, after the specific failure kinds.
        /// </summary>
        Recoverable,

        Unrecoverable,

        BeckhoffError,

        /// <summary>
        /// Occupied is the last member, at 19.
        /// </summary>
        Occupied
    }
}
