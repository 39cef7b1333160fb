/*
 * Drives the status byte editor for a test telegram. The constructor stores a status number and
 * the test data on the model. Ok replaces TelegramData.StatusBytes with all bytes of
 * Model.StatusVector.Data and then raises Closed with true. Cancel and Close raise Closed with
 * false and leave StatusBytes unchanged.
 */
using System;
using System.Text;
using System.Windows.Input;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelTelegramEditStatusByte: ViewModelBase
    {
        #region Variables

        private ModelTelegramEditStatusByte _model;
        private ICommand _closeCommand;
        private ICommand _cancelCommand;
        private ICommand _okCommand;

        #endregion

        #region Constructors

        public ViewModelTelegramEditStatusByte()
        {

        }

        /// <summary>
        /// Model must already be non-null here; statusNumber is kept on it exactly as given.
        /// </summary>
        public ViewModelTelegramEditStatusByte(string statusNumber, ModelTelegramEditTestData model)
        {
            Model.StatusNumber = statusNumber;
            Model.EditModel = model;
        }

        #endregion

        #region Properties

        public ModelTelegramEditStatusByte Model
        {
            get { return _model; }
            set
            {
                if (_model == value)
                    return;
                _model = value;
                OnPropertyChanged(() => Model);
            }
        }

        #endregion

        #region Relay-Commands

        public ICommand OkCommand
        {
            get
            {
                // Writes before closing, so Closed handlers see the new bytes; no validation guard
                // applies.
                return _okCommand ?? (_okCommand =
                                      new RelayCommand<object>(o =>
                                                                   {
                                                                       Ok(o);
                                                                       OnClosed(o, true);
                                                                   }
                                          , o => true));
            }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand<object>(o => OnClosed(o, false), o => true)); }
        }

        public ICommand CloseCommand
        {
            get { return _closeCommand ?? (_closeCommand = new RelayCommand<object>(o => OnClosed(o, false), o => true)); }
        }

        #endregion

        /// <summary>
        /// Creates the model only when none is set.
        /// </summary>
        protected override void InitializeViewModel()
        {
            if(Model == null)
                Model = new ModelTelegramEditStatusByte();
        }

        private void OnClosed(object o, bool dialogResult)
        {
            if (Closed != null)
                Closed(dialogResult);
        }

        private void Ok(object o)
        {
            // Unlike the error byte editor, this keeps every byte, so the array length follows the
            // type of Data, for example 2 for a 16-bit value. The order is the machine's byte
            // order, so a 16-bit 0x0102 on a little-endian machine becomes { 0x02, 0x01 }.
            Model.EditModel.TelegramData.StatusBytes = BitConverter.GetBytes(Model.StatusVector.Data);
        }
    }
}
