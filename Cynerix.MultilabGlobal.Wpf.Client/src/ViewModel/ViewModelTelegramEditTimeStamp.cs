/*
 * Backs the dialog for editing the timestamp of one evaluated result. The constructor wraps the
 * result in a new ModelTelegramEditTimeStamp and copies its name for display. OK applies the
 * timestamp calculation through the model and then closes with a true dialog result. Cancel and
 * Close both close with false and leave the timestamp unchanged.
 */
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using System;
using System.Windows.Input;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{/// <summary>
 /// View model to edit the time stamp of an evaluated result
 /// </summary>
    [CLSCompliant(false)]
    public class ViewModelTelegramEditTimeStamp : ViewModelBase
    {
        #region Local Variables

        private ModelTelegramEditTimeStamp _model;

        private ICommand _closeCommand;
        private ICommand _cancelCommand;
        private ICommand _okCommand;
        #endregion

        public ViewModelTelegramEditTimeStamp()
            : base()
        {
        }

        /// <summary>
        /// The evaluatedResult must not be null, because its Name is read here. The test-data model
        /// parameter is accepted but not stored.
        /// </summary>
        public ViewModelTelegramEditTimeStamp(EvaluatedResult evaluatedResult, ModelTelegramEditTestData modelTelegramEditTestData)
            : base()
        {
            Model = new ModelTelegramEditTimeStamp();
            Model.EvaluatedResult = evaluatedResult;
            // A plain auto-property with no change notification, so it is set once here, before
            // the view binds to it.
            EvaluatedResultName = evaluatedResult.Name;
}

        #region Properties
        public String EvaluatedResultName { get; set; }

        public ModelTelegramEditTimeStamp Model
        {
            get { return _model; }
            set
            {
                // Raises a change only when a different model instance is assigned.
                if (_model != value)
                {
                    _model = value;
                    OnPropertyChanged(() => Model);
                }
            }
        }

        /// <summary>
        /// Command to handle the OK button click
        /// </summary>
        public ICommand OkCommand
        {
            get
            {
                // The calculation runs before the close, so the timestamp is updated by the time
                // the dialog returns true. The command is disabled while the view has validation
                // errors.
                if (_okCommand == null)
                    _okCommand = new RelayCommand<object>((object o) => { Ok(o); OnClosed(o, true); },
                                                          (object o) => { return !HasValidationErrors; });
                return _okCommand;
            }
        }
        
        /// <summary>
        /// Command to handle the cancel button click
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                    _cancelCommand = new RelayCommand<object>((object o) => { OnClosed(o, false); },
                                                              (object o) => { return true; });
                return _cancelCommand;
            }
        }

        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                    _closeCommand = new RelayCommand<object>((object o) => { OnClosed(o, false); },
                                                               (object o) => { return true; });
                return _closeCommand;
            }
        }

        #endregion

        #region Private_Methods

        /// <summary>
        /// To close the window
        /// </summary>
        /// <param name="o">Param is not being used</param>
        private void OnClosed(object o, bool dialogResult)
        {
            // Closed is raised only when something is attached; otherwise closing does nothing
            // here.
            if (Closed != null)
                Closed(dialogResult);
        }

        /// <summary>
        /// To calculate the timestamp of the evaluated result
        /// </summary>
        /// <param name="o">Param is not being used</param>
        private void Ok(object o)
        {
            // Delegates to the model, which holds the evaluated result passed to the constructor.
            Model.CalculateTimestamp();
        }
        
        #endregion
    }
}
