/*
 * Drives the evaluation byte editor for one of two channels of a test telegram. The constructor
 * records the channel and the test data on the model. Ok writes the Vector value, narrowed to a
 * byte, into the matching channel field and then raises Closed with true. Cancel and Close raise
 * Closed with false and change nothing.
 */
using System.Windows.Input;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelTelegramEditEvaluationByte: ViewModelBase
    {
        #region Variables

        private ModelTelegramEditEvaluationByte _model;
        private ICommand _closeCommand;
        private ICommand _cancelCommand;
        private ICommand _okCommand;

        #endregion

        #region Constructors

        public ViewModelTelegramEditEvaluationByte()
        {

        }

        /// <summary>
        /// Sets both values on the existing Model, so Model must already be non-null. Channel
        /// decides later, in Ok, which field is written.
        /// </summary>
        public ViewModelTelegramEditEvaluationByte(int channel, ModelTelegramEditTestData model)
        {
            Model.Channel = channel;
            Model.EditModel = model;
        }

        #endregion

        protected override void InitializeViewModel()
        {
            if (Model == null)
                Model = new ModelTelegramEditEvaluationByte();
        }

        #region Properties

        public ModelTelegramEditEvaluationByte Model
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
                // Ok runs before OnClosed, so the channel byte is stored before Closed is raised;
                // the command is always enabled.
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

        private void OnClosed(object o, bool dialogResult)
        {
            if (Closed != null)
                Closed(dialogResult);
        }

        private void Ok(object o)
        {
            // Only 0 selects channel 0. Every other value, such as 1, 2 or -1, writes
            // EvaluationByteChannel1.
            if(Model.Channel == 0)
                Model.EditModel.TelegramData.EvaluationByteChannel0 = (byte) Model.Vector.Data;
            else
                Model.EditModel.TelegramData.EvaluationByteChannel1 = (byte) Model.Vector.Data;
        }
    }
}
