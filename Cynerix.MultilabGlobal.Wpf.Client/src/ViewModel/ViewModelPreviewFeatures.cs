/*
 * Backs a dialog listing the preview features returned by Utils. Initialize loads them and
 * subscribes to each one, and every change to a feature's Enabled flag is saved at once through
 * Utils. OK, Close and Cancel only raise Closed with true or false, and none of them saves or
 * reverts the features.
 */
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using Cynerix.MultilabGlobal.Service.General.PreviewFeatures;
using System.Windows.Input;
using System.ComponentModel;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelPreviewFeatures : ViewModelBase
    {
        /// <summary>
        /// Null until Initialize runs, and the setter raises no change notification.
        /// </summary>
        public PreviewFeature[] PreviewFeatures { get; set; }

        private ICommand _closeCommand;
        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                    _closeCommand = new RelayCommand<object>((object o) =>
                    {
                        OnClosed(o, false);
                    },
                        (object o) => true);
                return _closeCommand;
            }
        }

        private ICommand _okCommand;
        public ICommand OkCommand
        {
            get
            {
                if (_okCommand == null)
                    _okCommand = new RelayCommand<object>((object o) =>
                    {
                        // Confirm always returns true, so OK always closes with true.
                        if (Confirm())
                        {
                            OnClosed(o, true);
                        }
                    },
                        (object o) => true);
                return _okCommand;
            }
        }

        private bool Confirm()
        {
            return true;
        }

        private ICommand _cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                    _cancelCommand = new RelayCommand<object>(Cancel, (object o) => true);
                return _cancelCommand;
            }
        }

        private void Cancel(object a)
        {
            this.OnClosed(a, false);
        }

        private void OnClosed(object o, bool dialogResult)
        {
            Closed?.Invoke(dialogResult);
        }

        /// <summary>
        /// Must be called before the features are shown. Each loaded feature gets one handler, so
        /// toggles made in the dialog stay saved even if the dialog is then cancelled.
        /// </summary>
        public void Initialize()
        {
            PreviewFeatures = Utils.GetAllPreviewFeatures();
            foreach(PreviewFeature pF in PreviewFeatures)
            {
                pF.PropertyChanged += PreviewFeature_PropertyChanged;
            }
        }

        private void PreviewFeature_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to Enabled are persisted, and other property changes are ignored. The
            // sender is the feature that raised the event, and its Feature and Enabled values are
            // written together.
            if(e.PropertyName == nameof(PreviewFeature.Enabled))
            {
                PreviewFeature pF = (PreviewFeature)sender;
                Utils.SavePreviewFeature(pF.Feature, pF.Enabled);
            }
        }
    }
}
