/*
 * Backs a dialog for choosing the temperature mode. Save is enabled only while the selected mode
 * differs from the stored one; it asks for Yes/No confirmation naming the mode from the command
 * parameter and applies Model.TemperatureModeSelected through Utils.SetTemperatureMode only on
 * Yes. Save then closes with true whatever the answer, while Cancel closes with false.
 */
namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    #region Using Directives

    using System;
    using System.Management;
    using System.Windows;
    using System.Windows.Input;
    using Cynerix.MultilabGlobal.Service.General.DataEntities;
    using Cynerix.MultilabGlobal.Service.General.Utils;
    using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
    using Cynerix.MultilabGlobal.Wpf.Client.Model;
    using Cynerix.MultilabGlobal.Wpf.Client.Properties;
    using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;
    using Cynerix.MultilabGlobal.Wpf.Client.View.Windows;
    using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

    #endregion

    public class ViewModelTemperatureModeDetail : ViewModelBase
    {
        #region Attributs

        /// <summary>
        /// Both command fields are created on first read of their properties and reused afterwards.
        /// </summary>
        private ICommand _saveCommand;

        private ICommand _cancelCommand;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the model.
        /// </summary>
        public ModelTemperatureModeDetail Model { get; set; }

        /// <summary>
        /// Gets the save command.
        /// </summary>
        /// <value>
        /// The save command.
        /// </value>
        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                    _saveCommand = new RelayCommand<object>(o =>
                    {
                        // OnClosed(true) runs after SaveChanges regardless of the answer given in
                        // the confirmation box.
                        SaveChanges(o);
                        this.OnClosed(true);
                    }, 
                    o =>
                    {
                        // Relies on the Equals of the stored mode, so it is enabled only when that
                        // comparison reports a difference.
                        return !this.Model.TemperatureModeCurrentlyStored.Equals(this.Model.TemperatureModeSelected);
                    });

                return _saveCommand;
            }
        }

        /// <summary>
        /// Gets cancel command.
        /// </summary>
        /// <value>
        /// The cancel command.
        /// </value>
        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                    _cancelCommand = new RelayCommand<object>(o => { this.OnClosed(false); }, o => { return true; });

                return _cancelCommand;
            }
        }

        #endregion //Properties

        #region Overrides

        protected override void InitializeViewModel()
        {
            base.InitializeViewModel();
            // A fresh model is created after the base initialization on every call.
            this.Model = new ModelTemperatureModeDetail();
        }
        #endregion //Overrides

        #region Methods

        /// <summary>
        /// Saves the selected temperature mode after confirmation.
        /// </summary>
        /// <param name="param">
        /// The param.
        /// </param>
        private void SaveChanges(object param)
        {
            // The command parameter is cast to TemperatureMode only for its description in the
            // prompt; a parameter of another type throws, and the mode that is applied comes from
            // the model instead.
            var result =
                MessageBox.Show(
                    string.Format(Resources.Switchtoparametersetwillbechanged, ((TemperatureMode)param).Description),
                    Resources.Temperaturemode, MessageBoxButton.YesNo);

            if (result == MessageBoxResult.Yes)
                Utils.SetTemperatureMode(this.Model.TemperatureModeSelected);
        }

        /// <summary>
        /// Executed when viewmodel closed.
        /// </summary>
        /// <param name="dialogResult">
        /// The dialog result.
        /// </param>
        public void OnClosed(bool dialogResult)
        {
            // Closed is invoked only when a handler is attached.
            if (Closed != null)
                Closed(dialogResult);
        }

        #endregion //Methods
    }
}
