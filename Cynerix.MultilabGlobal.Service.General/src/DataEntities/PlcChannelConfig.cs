/*
 * Maps one row of the PlcDataConfig table. It can read every row belonging to a place config,
 * insert one row under a given place config id, and compare two instances by their channel
 * settings.
 */
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using System;
using System.Collections.Generic;
using System.Text;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    public class PlcChannelConfig : DataEntityBase
    {
        public int PlcDataConfigID { get; set; }
        public int ChannelNumber { get; set; }
        public string ChannelBeckhoffVariableName { get; set; }
        public int SampleSpeed { get; set; }
        [CLSCompliant(false)]
        public static List<PlcChannelConfig> GetPlcChannelConfigByPlaceConfigId(int pConfigId, DataManager dm)
        {
            var strCmd = new StringBuilder();
            // The alias renames the BeckhoffVariableName column to the property name, so the
            // select can fill ChannelBeckhoffVariableName.
            strCmd.Append(" SELECT p.PlcDataConfigID, p.ChannelNumber, p.BeckhoffVariableName ChannelBeckhoffVariableName, p.SampleSpeed ");
            strCmd.Append(" FROM PlcDataConfig p ");
            strCmd.Append(" WHERE p.PlaceConfigId = @pConfigId ");
            var parameters = new SerializableDictionary<string, object>
            {
                { "@pConfigId", pConfigId }
            };

            return dm.ExecuteSelect<PlcChannelConfig>(strCmd.ToString(), parameters);
        }

        [CLSCompliant(false)]
        public void InsertConfiguration(TransactionalExecuter executer, int placeConfigId, int setId)
        {
            var strCmd = new StringBuilder();
            strCmd.Append("INSERT INTO PlcDataConfig(PlaceConfigId, ChannelNumber, BeckhoffVariableName, SampleSpeed) ");
            strCmd.Append("VALUES (@configId, @channelnumber, @variableName, @speed) ");

            var parameters = new SerializableDictionary<string, object>
            {
                { "@configId", placeConfigId },
                { "@channelnumber", ChannelNumber },
                { "@variableName", ChannelBeckhoffVariableName },
                { "@speed", SampleSpeed }
            };

            executer.ExecuteSave(strCmd.ToString(), parameters);
        }

        /// <summary>
        /// obj must be a non-null PlcChannelConfig, or the cast or the member access throws. Only
        /// variable name, channel number and sample speed are compared, so a loaded row equals an
        /// unsaved copy with the same values even though their PlcDataConfigID differs.
        /// </summary>
        public override bool CustomEquals(object obj)
        {
            var pChannelConfig = (PlcChannelConfig)obj;

            return ChannelBeckhoffVariableName == pChannelConfig.ChannelBeckhoffVariableName && ChannelNumber == pChannelConfig.ChannelNumber && SampleSpeed == pChannelConfig.SampleSpeed;
        }
    }
}
