using System.Collections.Generic;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    /// <summary>The parameter(s) open in the parameter detail dialog.</summary>
    public class ModelUsedParameterDetail : ModelBase
    {
        private List<UsedParameter> _usedParameterList = new List<UsedParameter>();

        public List<UsedParameter> UsedParameterList
        {
            get { return _usedParameterList; }
            set
            {
                _usedParameterList = value;
                OnPropertyChanged("UsedParameterList");
            }
        }
    }
}
