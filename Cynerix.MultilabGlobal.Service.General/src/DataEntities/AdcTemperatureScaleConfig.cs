/*
 * Describes an ADC temperature scale and loads all rows of the AdcTemperatureScale table as a list
 * through the data manager's ExecuteSelect.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using System.Text;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    public class AdcTemperatureScaleConfig : DataEntityBase
    {
        /// <summary>
        /// A new instance starts as the no-scale entry with Setting 0 until assigned values replace
        /// these defaults.
        /// </summary>
        string _name = "No scale";
        TemperatureScale _temperatureScale = TemperatureScale.GS_NOSCALE;
        int _setting = 0;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public TemperatureScale TemperatureScale
        {
            get { return _temperatureScale; }
            set { _temperatureScale = value; }
         }

        public int Setting
        {
            get { return _setting; }
            set { _setting = value; }
        }   
  
        public int ThermoCoupleTypeId{ get; set; }

        [System.CLSCompliant(false)]
        public static List<AdcTemperatureScaleConfig> SelectAll(DataManager dm)
        {
            StringBuilder sb = new StringBuilder();

            // AdcTemperatureScaleId feeds Setting and TemperatureScaleId feeds TemperatureScale
            // through aliases; Name and ThermoCoupleTypeId keep their column names.
            sb.Append("SELECT s.Name, s.AdcTemperatureScaleId Setting, s.TemperatureScaleId TemperatureScale, s.ThermoCoupleTypeId ");
            sb.Append("FROM AdcTemperatureScale s ");

            return dm.ExecuteSelect<AdcTemperatureScaleConfig>(sb.ToString());
        }
    }
}
