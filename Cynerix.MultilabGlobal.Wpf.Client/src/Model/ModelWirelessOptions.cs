/*
 * Model exposing wireless power management settings taken from its owner. The owner must be a
 * ModelSettingsOverview, since the constructor casts it and reads
 * SettingsDetails.WirelessPowerManagementSettings.
 */
using System;
using System.Windows;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.iM2.Localization;
using Microsoft.Win32;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    [CLSCompliant(false)]
    public class ModelWirelessOptions : ModelBase
    {
        private WirelessPowerManagement _settings;

        public ModelWirelessOptions(object OwnerModel)
        {
            // Any other owner type makes this cast throw InvalidCastException.
            _settings = ((ModelSettingsOverview)OwnerModel).SettingsDetails.WirelessPowerManagementSettings; 
        }


        public WirelessPowerManagement Settings
        {
            get { return _settings; }
            set
            {
                // Notifies on every assignment, including the same object.
                _settings = value;
                OnPropertyChanged("Settings");
            }
        }

    }
}
