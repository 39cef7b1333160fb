/*
 * Backs the Ethernet settings: it exposes one EthernetSetting, the telegrams available to it and
 * the EthernetMode choices. InitializeModel loads the telegram list from
 * Utils.GetAvailableTelegrams, raising a change notification. It also builds the mode list from
 * every EthernetMode value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.General.Enums;


namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    public class ModelEthernetSettings : Base.ModelBase
    {
        #region Fields

        /// <summary>
        /// Has no initializer, so it stays null until it is assigned.
        /// </summary>
        private EthernetSetting _ethernetSetting;
        private List<Telegram> _telegrams;
        private List<EthernetMode> _modes;

        #endregion Fields

        #region Properties 
        public EthernetSetting EthernetSetting
        {
            get
            {
                return _ethernetSetting;
            }

            set
            {
                _ethernetSetting = value;
                OnPropertyChanged("EthernetSetting");
            }
        }

        public List<Telegram> Telegrams
        {
            get { return _telegrams; }
            set 
            { 
                _telegrams = value;
                OnPropertyChanged("Telegrams");
            }
        }

        public List<EthernetMode> Modes
        {
            get { return _modes; }
        }
        #endregion Properties

        #region Services 
        protected override void InitializeModel()
		{
			Telegrams = Utils.GetAvailableTelegrams();
            // Enum.GetValues returns values in ascending order. Modes has no setter and raises no
            // change notification.
            _modes = Enum.GetValues(typeof(EthernetMode)).Cast<EthernetMode>().ToList();
		}
		#endregion Services

    }
}
