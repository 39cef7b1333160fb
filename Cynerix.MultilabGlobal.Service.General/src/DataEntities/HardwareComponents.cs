/*
 * Loads hardware components and their configuration rows from the database through DataManager.
 * SelectAll runs one query for the component list in ascending id order. It then runs one
 * parameterised query per component for that component's config rows and appends those rows to the
 * component's HardwareComponentConfig list. All of these queries share the same DataManager, which
 * is disposed at the end. IsEnabled raises a change notification only when its value actually
 * changes.
 */
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.iM2.Logging;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using Cynerix.MultilabGlobal.Service.General.Enums;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    [KnownType(typeof(HardwareComponentType))]
    public class HardwareComponent : DataEntityBase
    {
        public HardwareComponent()
        {
            // Starts empty so SelectAll can append config rows without a null check.
            HardwareComponentConfig = new List<HardwareComponentConfig>();
        }

        public int HardwareComponentId { get; set; }

        public string LogicName { get; set; }

        public string FriendlyName { get; set; }

        public HardwareComponentType Type { get; set; }

        public string VirtualComPort { set; get; }

        bool _isEnabled;
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                // Guarded so assigning the current value again raises no PropertyChanged; setting
                // true on an already enabled component is silent.
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    OnPropertyChanged("IsEnabled");
                }
            }             
        }

        /// <summary>
        /// XmlSerializer skips this list, so XML-serialised copies carry no config rows.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public List<HardwareComponentConfig> HardwareComponentConfig { get; set; }

        public List<EtherCATComponentStateType> HardwareComponentState { get; set; }

        public static List<HardwareComponent> SelectAll()
        {
            var hardware = new List<HardwareComponent>();
            using (DataManager dm = new DataManager())
            {
                StringBuilder sql = new StringBuilder();
                // Only these four columns are read; LogicName, VirtualComPort and
                // HardwareComponentState are not in the query.
                sql.Append("SELECT HardwareComponentId, FriendlyName, Type, IsEnabled ");
                sql.Append("FROM HardwareComponent ");
                sql.Append("ORDER BY HardwareComponentId ");

                hardware = dm.ExecuteSelect<HardwareComponent>(sql.ToString());

                // One extra query per component: with 10 components this loop issues 10 config
                // queries after the first select.
                foreach (var ha in hardware)
                {
                    StringBuilder sql2 = new StringBuilder();
                    sql2.Append("SELECT HardwareComponentConfigId, Port, IndexGroup, IndexOffset, Length, Propertyname, TwincatAddress ");
                    sql2.Append("FROM HardwareComponentConfig ");
                    sql2.Append("WHERE HardwareComponentId = @HardwareComponentId ");

                    // The id is bound as a parameter rather than spliced into the SQL text.
                    SerializableDictionary<string, object> dic = new SerializableDictionary<string, object>();
                    dic.Add("@HardwareComponentId", ha.HardwareComponentId);
                    
                    var configs = dm.ExecuteSelect<HardwareComponentConfig>(sql2.ToString(), dic);

                    foreach (var c in configs)
                    {
                         ha.HardwareComponentConfig.Add(c);
                    }

                }
            }
            return hardware;
        }
    }

    public class HardwareComponentConfig : DataEntityBase
    {
        public int HardwareComponentConfigId { get; set; }
        public int Port { get; set; }
        public long IndexGroup { get; set; }
        public long IndexOffset { get; set; }
        public int length { get; set; }
        public string PropertyName { get; set; }
        public int TwincatAddress { get; set; }
    }
}
