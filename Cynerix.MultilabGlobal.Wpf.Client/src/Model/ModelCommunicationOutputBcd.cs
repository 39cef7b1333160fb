/*
 * Exposes a communication and its BCD output settings as two bindable properties, filled once by
 * the constructor.
 */
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    public class ModelCommunicationOutputBcd : ModelBase
    {
   
        #region Members
    
        private Communication _communication;

        private BcdOutputSettings _setting;
        
        #endregion

        #region Properties

        /// <summary>
        /// <see cref="Communication"/>
        /// </summary>
        public Communication Communication
        {
            // Setters raise their notification on every assignment, with no check for an unchanged
            // value.
            get { return _communication; }
            set
            {
                _communication = value;
                OnPropertyChanged("Communication");
            }
        }


        /// <summary>
        /// <see cref="BcdOutputSettings"/>
        /// </summary>
        public BcdOutputSettings Setting
        {
            get { return _setting; }
            set
            {
                _setting = value;
                OnPropertyChanged("Setting");
            }
        }

      

        #endregion


        #region Constructor
        public ModelCommunicationOutputBcd(Communication comm)
        {
            Communication = comm;

            // The as cast yields null when DetailSettings is not a BcdOutputSettings, leaving
            // Setting null; a null comm throws on this access.
            Setting = comm.DetailSettings as BcdOutputSettings;
        }
        #endregion

    }
}
