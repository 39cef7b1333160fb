/*
 * Backs the dialog that edits wireless power management settings. Save ends the edit on the
 * model's settings object, copies its values into a new WirelessPowerManagement, hands that to the
 * shared save routine and then raises Closed with true. Cancel raises Closed with false. Save is
 * enabled only while there are no binding validation errors and the settings' own IsValid check
 * passes.
 */
using System;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using System.Windows;
using System.Windows.Input;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Service.General.DataEntities;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    /// <summary>
    /// Viewmodel for the wireless power management settings
    /// </summary>
    public class ViewModelWirelessPowerSettings : ViewModelBase
    {
        #region Private Members

        ICommand _saveCommand;
        ICommand _cancelCommand;

        private Model.ModelWirelessPowerSettings _modelWirelessPowerSettings;
        /// <summary>
        /// Separate from the base class's field: the override below stores the flag here, so the
        /// base field is not used through this class's HasValidationErrors.
        /// </summary>
        private bool _hasValidationErrors;

        #endregion

        #region Public Members

        [CLSCompliant(false)]
        public Model.ModelWirelessPowerSettings ModelWirelessPowerSettings
        {
            get
            {
                return _modelWirelessPowerSettings;
            }
            set
            {
                _modelWirelessPowerSettings = value;
                OnPropertyChanged(() => this.ModelWirelessPowerSettings);
            }
        }

        public override bool HasValidationErrors
        {
            get
            {
                return _hasValidationErrors;
            }
            set
            {
                _hasValidationErrors = value;
                OnPropertyChanged(() => this.HasValidationErrors);
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                // Created once and cached, so bindings keep the same command instance. The
                // can-execute check dereferences ModelWirelessPowerSettings and its settings,
                // which InitializeViewModel sets.
                if (_saveCommand == null)
                    _saveCommand = new RelayCommand<object>(o =>
                    {
                        // Closed is raised with true after SaveChanges, whether or not anything
                        // was saved.
                        SaveChanges(o);
                        OnClosed(true);
                    }, o =>
                    {
                        bool retval = false;
                        if (!this.HasValidationErrors &&
                            this.ModelWirelessPowerSettings.WirelessPowerManagementSettings.IsValid())
                            retval = true;
                        return retval;
                    });
                return _saveCommand;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                    _cancelCommand = new RelayCommand<object>(o =>
                    {
                        // Cancel can always run and only raises Closed with false.
                        OnClosed(false);
                    }, o => true);
                return _cancelCommand;
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Replaces the base initialization without calling it, so this view model never subscribes
        /// to App.Current and its HasHardwareErrors stays false. It runs from the base constructor,
        /// before any listener can attach, so this assignment notifies nobody but already sets
        /// HasChanges.
        /// </summary>
        protected override void InitializeViewModel()
        {
            ModelWirelessPowerSettings = new Model.ModelWirelessPowerSettings();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Closed is a public delegate field, so with no subscriber this does nothing;
        /// ViewModelBase.Dispose sets it to null.
        /// </summary>
        public void OnClosed(bool dialogResult)
        {
            if (Closed != null)
                Closed(dialogResult);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Saves the changes made to the settings
        /// </summary>
        /// <param name="param"></param>
        private void SaveChanges(object param)
        {
            // HasChanges is checked only after EndEdit commits the pending edit; when it reports
            // no change, CancelEdit is called instead of saving.
            this.ModelWirelessPowerSettings.WirelessPowerManagementSettings.EndEdit();
            if (this.ModelWirelessPowerSettings.WirelessPowerManagementSettings.HasChanges)
            {
                // Each of the thirteen values is copied one by one, so a setting added to the
                // model is saved only once it is also copied here.
                WirelessPowerManagement wirelessPowerManagement = new WirelessPowerManagement();

                // Copy to backend
                wirelessPowerManagement.ActivityThresholdMotionDetection = this.ModelWirelessPowerSettings.WirelessPowerManagementSettings.ActivityThresholdMotionDetection;
                wirelessPowerManagement.ActivityThresholdNormal = this.ModelWirelessPowerSettings.WirelessPowerManagementSettings.ActivityThresholdNormal;
                wirelessPowerManagement.ActivityThresholdStandby = this.ModelWirelessPowerSettings.WirelessPowerManagementSettings.ActivityThresholdStandby;
                wirelessPowerManagement.DisplayBrightness = this.ModelWirelessPowerSettings.WirelessPowerManagementSettings.DisplayBrightness;
                wirelessPowerManagement.ModuleSleepTimeout = this.ModelWirelessPowerSettings.WirelessPowerManagementSettings.ModuleSleepTimeout;
                wirelessPowerManagement.MotionDetectionSamples = this.ModelWirelessPowerSettings.WirelessPowerManagementSettings.MotionDetectionSamples;
                wirelessPowerManagement.MotionDetectionTime = this.ModelWirelessPowerSettings.WirelessPowerManagementSettings.MotionDetectionTime;
                wirelessPowerManagement.PowerManagementId = this.ModelWirelessPowerSettings.WirelessPowerManagementSettings.PowerManagementId;
                wirelessPowerManagement.ThresholdWidth = this.ModelWirelessPowerSettings.WirelessPowerManagementSettings.ThresholdWidth;

                wirelessPowerManagement.EnableFakeSleep = this.ModelWirelessPowerSettings.WirelessPowerManagementSettings.EnableFakeSleep;
                wirelessPowerManagement.KeepAliveTime = this.ModelWirelessPowerSettings.WirelessPowerManagementSettings.KeepAliveTime;
                wirelessPowerManagement.MinAllowedBatteryPercentage = this.ModelWirelessPowerSettings.WirelessPowerManagementSettings.MinAllowedBatteryPercentage;
                wirelessPowerManagement.DisplaySaverTime = this.ModelWirelessPowerSettings.WirelessPowerManagementSettings.DisplaySaverTime;

                // Failures of the shared save routine are not caught here, so they surface through
                // the Save command before Closed is raised.
                MultilabGlobal.Service.General.Utils.Utils.SaveCurrentPowermanagementSettings(wirelessPowerManagement);
            }
            else
                this.ModelWirelessPowerSettings.WirelessPowerManagementSettings.CancelEdit();
        }
        #endregion
    }
}
