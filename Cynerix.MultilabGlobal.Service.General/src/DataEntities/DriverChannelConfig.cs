/*
 * Describes one Beckhoff channel of a driver (its index group, index offset and sample speed) and
 * reads and writes those values in the DriverDataConfig table. Rows are loaded for a place
 * configuration and inserted one at a time through a TransactionalExecuter. CustomEquals compares
 * two channels by these values.
 */
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using System;
using System.Collections.Generic;
using System.Text;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    public class DriverChannelConfig : DataEntityBase
    {
        #region Properties
        public int DriverDataConfigId { get; set; }

        public long ChannelBeckhoffIndexGroup { get; set; }

        public long ChannelBeckhoffIndexOffset { get; set; }

        public int SampleSpeed { get; set; }
        #endregion
        

        #region Methods
        [CLSCompliant (false)]
        public static List<DriverChannelConfig> GetDriverChannelConfigByPlaceConfigId(int pConfigId, DataManager dm)
        {
            StringBuilder sb = new StringBuilder();
            // BeckhoffIndexGroup and BeckhoffIndexOffset are aliased to the Channel-prefixed
            // property names. The query returns every row whose PlaceConfigId equals pConfigId.
            sb.Append(" SELECT p.DriverDataConfigId, p.BeckhoffIndexGroup ChannelBeckhoffIndexGroup, p.BeckhoffIndexOffset ChannelBeckhoffIndexOffset, p.SampleSpeed ");
            sb.Append(" FROM DriverDataConfig p ");
            sb.Append(" WHERE p.PlaceConfigId = @pConfigId ");
            SerializableDictionary<string, object> dict = new SerializableDictionary<string, object>();
            dict.Add("@pConfigId", pConfigId);
            return dm.ExecuteSelect<DriverChannelConfig>(sb.ToString(), dict);
        }

        [CLSCompliant(false)]
        public void InsertConfiguration(TransactionalExecuter executer, int placeConfigId, int setId)
        {
            StringBuilder sb = new StringBuilder();
            // Writes this channel's current speed, group and offset under placeConfigId;
            // DriverDataConfigId is not one of the inserted columns.
            sb.Append("INSERT INTO DriverDataConfig(PlaceConfigId, SampleSpeed, BeckhoffIndexGroup, BeckhoffIndexOffset) ");
            sb.Append("VALUES (@configId, @speed, @index, @offset) ");
            SerializableDictionary<string, object> dict = new SerializableDictionary<string, object>();
            dict.Add("@configId", placeConfigId);
            dict.Add("@speed", SampleSpeed);
            dict.Add("@index", ChannelBeckhoffIndexGroup);         
            dict.Add("@offset", ChannelBeckhoffIndexOffset);
            executer.ExecuteSave(sb.ToString(), dict);
        }

        public override bool CustomEquals(object obj)
        {
            // The direct cast throws InvalidCastException if obj is another type.
            // DriverDataConfigId is not compared, so two rows with equal group, offset and speed
            // count as equal.
            DriverChannelConfig channel = (DriverChannelConfig)obj;
            return this.ChannelBeckhoffIndexGroup == channel.ChannelBeckhoffIndexGroup && this.ChannelBeckhoffIndexOffset == channel.ChannelBeckhoffIndexOffset &&
                this.SampleSpeed == channel.SampleSpeed;
        }
        #endregion
    }
}
