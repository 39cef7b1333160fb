/*
 * Holds the setting differences found in a version comparison. They are kept in an observable
 * collection, so added or removed items update bound views. The constructor creates an empty
 * collection, so the property is not null before anything is assigned.
 */
using System.Linq.Expressions;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Enums;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Client;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Service;
using Cynerix.MultilabGlobal.Service.General.Place;
using System.Collections.ObjectModel;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    public class ModelSettingsDifferences : ModelBase
    {
        #region Constructors

        public ModelSettingsDifferences()
        {
            _SettingsDifferencesCollection = new ObservableCollection<VersionComparePropertyItem>();
        }

        #endregion 

        #region Properties

        private ObservableCollection<VersionComparePropertyItem> _SettingsDifferencesCollection;
        public ObservableCollection<VersionComparePropertyItem> SettingsDifferencesCollection
        {
            get { return _SettingsDifferencesCollection; }
            set
            {
                // Notifies only when a different collection is assigned. Changes to items inside
                // the current collection are reported by the collection itself.
                if (_SettingsDifferencesCollection != value)
                {
                    _SettingsDifferencesCollection = value;
                    OnPropertyChanged("SettingsDifferencesCollection");
                }
            }
        }
        #endregion
    }
}
