/*
 * Loads all communication entries through Utils.GetCommunicationSettings when the model
 * initializes. It wraps each entry in a ViewModelSerialSettings, so both lists hold the same items
 * in the same order.
 */
using System.Collections.Generic;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    public class ModelCommunicationSettings : ModelBase
    {
        #region Fields

        private List<Communication> _communicationSettings;
        private List<ViewModelSerialSettings> _communicationSerialSettings;
        #endregion Fields

        #region Properties 
        public List<ViewModelSerialSettings> CommunicationSerialSettings
        {
            get { return _communicationSerialSettings; }
            set { _communicationSerialSettings = value; }
        }

        public List<Communication> CommunicationSettings
        {
            get { return _communicationSettings; }
        }

		#endregion Properties

		#region Services

		protected override void InitializeModel()
		{
			base.InitializeModel();
			// CommunicationSettings has no setter, so this is the only place it is filled.
			_communicationSettings = Utils.GetCommunicationSettings();
			CommunicationSerialSettings = new List<ViewModelSerialSettings>();
			// One wrapper per entry; an empty settings list gives an empty wrapper list.
			_communicationSettings.ForEach(s => CommunicationSerialSettings.Add(new ViewModelSerialSettings(s)));
		}

		#endregion 
	}
}
