/*
 * Wraps one UsedParameter of a setup for display and lets it be edited in a modal detail window.
 * The edit command dims the calling page and hands the parameter to the detail window's view model
 * as a one-item list. It then starts the parameter's edit and shows the window. When the window
 * closes, the page opacity is restored, the edit is committed or cancelled by the dialog result,
 * and the setup is flagged as having changed parameters.
 */
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.View.Windows;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelUsedParameter : ViewModelBase
    {
        #region Commands

        /// <summary>
        /// The setup is used only to set ParametersChanged after an edit.
        /// </summary>
        private ModelSetup _modelSetup;
        private UsedParameter param;
        private ICommand _editCommand;

        #endregion // Data

        #region Constructors

        public ViewModelUsedParameter(UsedParameter p, ModelSetup modelSetup)
        {
            param = p;
            _modelSetup = modelSetup;
        }

        #endregion // Constructor
        
        #region Properties

        public UsedParameter UsedParameter
        {
            get
            {
                return param;
            }
        }

        #endregion // Properties
        
        #region Methods

        public ICommand EditCommand
        {
            get
            {
                if (_editCommand == null)
                {
                    _editCommand = new RelayCommand<object>(EditSelectedUsedParameter);
                }

                return _editCommand;
            }
        }

        #endregion

        #region Private helpers

        /// <summary>
        /// Here param is the command parameter, the calling page, and it hides the field of the
        /// same name. The parameter being edited is reached through UsedParameter. The cast throws
        /// if the parameter is not a Page.
        /// </summary>
        private void EditSelectedUsedParameter(object param)
        {
            ((System.Windows.Controls.Page)param).Opacity = 0.5;

            var window = new UsedParameterDetail();
            ((ViewModelUsedParameterDetail)window.DataContext).ModelUsedParameterDetail.UsedParameterList = new System.Collections.Generic.List<UsedParameter>();
            ((ViewModelUsedParameterDetail)window.DataContext).ModelUsedParameterDetail.UsedParameterList.Add(UsedParameter);

            // BeginEdit runs before the window is shown, so the EndEdit or CancelEdit in the
            // Closed handler always follows a matching start.
            UsedParameter.BeginEdit();
            
            window.Closed += new System.EventHandler((s, e) => {
                // restore opacity
                ((System.Windows.Controls.Page)param).Opacity = 1;

                var dialogWindow = (UsedParameterDetail)s;
                bool? commit = dialogWindow.DialogResult;
                // Only an explicit true commits the edit; false, or null when the window closed
                // without a result, cancels it.
                if (commit.HasValue ? commit.Value : false) UsedParameter.EndEdit(); else UsedParameter.CancelEdit();
                // ParametersChanged is set after either outcome, including a cancel.
                _modelSetup.ParametersChanged = true;
            });
           
            // The Closed handler is attached before ShowDialog, which blocks until the window
            // closes.
            window.Owner = App.Current.MainWindow;
            window.ShowDialog();
        }

        #endregion // Private helpers
    }
}
