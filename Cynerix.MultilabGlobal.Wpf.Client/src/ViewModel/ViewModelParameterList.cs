using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    /// <summary>One row of the parameter list: a place and one of its used parameters.</summary>
    public class ParameterListItem
    {
        public ParameterListItem(Places place, UsedParameter parameter)
        {
            Place = place;
            Parameter = parameter;
        }

        public Places Place { get; private set; }

        public UsedParameter Parameter { get; private set; }

        public int ParamNameId
        {
            get { return Parameter.ParamNameId; }
        }

        public string Name
        {
            get { return string.IsNullOrEmpty(Parameter.TranslatedParamName) ? Parameter.ParamNameId.ToString() : Parameter.TranslatedParamName; }
        }

        /// <summary>The value in whichever column the parameter's type uses.</summary>
        public object Value
        {
            get
            {
                if (Parameter.ParamBitValue.HasValue) return Parameter.ParamBitValue.Value;
                if (Parameter.ParamIntegerValue.HasValue) return Parameter.ParamIntegerValue.Value;
                if (Parameter.ParamDecimalValue.HasValue) return Parameter.ParamDecimalValue.Value;
                return Parameter.ParamAlphanumericValue;
            }
        }
    }

    /// <summary>
    /// All parameters of the settings set being edited (owner: ViewModelSettingsOverview), per
    /// place, read only.
    /// </summary>
    public class ViewModelParameterList : ViewModelBase
    {
        private ICommand _closeCommand;

        public ViewModelParameterList(object ownerModel)
        {
            OwnerModel = ownerModel;
            Parameters = new ObservableCollection<ParameterListItem>();

            var settingsOverview = ownerModel as ViewModelSettingsOverview;
            SettingsDetails details = settingsOverview != null && settingsOverview.Model != null
                ? settingsOverview.Model.SettingsDetails
                : App.Current != null ? App.Current.CurrentSettingsDetails : null;

            if (details != null && details.Parameters != null)
            {
                foreach (var place in details.Parameters.OrderBy(p => p.Key))
                    foreach (var parameter in place.Value.Values.Where(p => !p.IsObsolete).OrderBy(p => p.ParamNameId))
                        Parameters.Add(new ParameterListItem(place.Key, parameter));
            }
        }

        public ObservableCollection<ParameterListItem> Parameters { get; private set; }

        /// <summary>Closes the hosting page (an IPageBase, the command parameter).</summary>
        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                    _closeCommand = new RelayCommand<object>(o => { var page = o as IPageBase; if (page != null) page.ClosePage(false); });
                return _closeCommand;
            }
        }
    }
}
