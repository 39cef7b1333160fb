/*
 * Model that loads the current wireless power management settings and puts them into edit mode.
 * The base constructor calls InitializeModel, which fetches the settings through the static helper
 * and calls BeginEdit.
 */
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;


namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    [System.CLSCompliant(false)]
    public class ModelWirelessPowerSettings : ModelBase
    {

        #region Properties

        private WirelessPowerManagement _wirelessPowerManagementSettings;
        public WirelessPowerManagement WirelessPowerManagementSettings
        {
            get { return _wirelessPowerManagementSettings; }
            // The setter raises no change notification, unlike most other model properties.
            set { _wirelessPowerManagementSettings = value; }
        }

        #endregion


        #region Methods

        protected override void InitializeModel()
        {
            WirelessPowerManagementSettings = GetCurrentWirelessPowerManagementSettings();
            // Runs during construction, so every new instance starts with its settings already in
            // editing state.
            WirelessPowerManagementSettings.BeginEdit();
        }

        public static WirelessPowerManagement GetCurrentWirelessPowerManagementSettings()
        {
            return Utils.GetCurrentPowermanagementSettings();
        }

        #endregion

    }
}
