using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.Channel;
using Cynerix.MultilabGlobal.Service.General.Constants;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// This class represents a sample of on <see cref="Channel"/>.
    /// </summary>
    [System.Runtime.Serialization.KnownType(typeof(SampleValue))]
    [System.Xml.Serialization.XmlInclude(typeof(SampleValue))]
    public class ChannelSample : DataEntityBase
    {
        #region Members

        private int _sampleId;

        private SampleValue _value;
        private long _timestamp;

        /// <summary>
        /// -1 marks an index or channel number that was never assigned. Loaded rows overwrite both
        /// values from the select aliases.
        /// </summary>
        private Double _sampleIndex = -1;
        private int _channelNumber = -1;

        #endregion

        #region Properties

        /// <summary>
        /// The sample of a channel. <see cref="Cynerix.MultilabGlobal.Service.General.Sample.SampleValue"/>
        /// </summary>
        public SampleValue Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// The timestamp of a sample. (ticks)
        /// </summary>
        public long Timestamp
        {
            get { return _timestamp; }
            set { _timestamp = value; }
        }

        /// <summary>
        /// A clean / even sample index. 0,1,2,3,4..
        /// </summary>
        public Double SampleIndex
        {
            get { return _sampleIndex; }
            set { _sampleIndex = value; }
        }

        /// <summary>
        /// The number of the channel the sample belongs to.
        /// </summary>
        public int ChannelNumber
        {
            get { return _channelNumber; }
            set { _channelNumber = value; }
        }

        /// <summary>
        /// Sample id of a channel. <see cref="Cynerix.MultilabGlobal.Service.General.Sample.SampleValue"/>
        /// </summary>
        public int SampleId
        {
            get { return _sampleId; }
            set { _sampleId = value; }
        }
        
        /// <summary>
        /// The channel type of a channel sample. <see cref="ChannelType"/>
        /// </summary>
        public ChannelType ChannelType { get; set; }
        
        /// <summary>
        /// Convenient wrapper property for a sample value <see cref="Cynerix.MultilabGlobal.Service.General.Sample.SampleValue.Value"/>
        /// </summary>
        public double Val { set { Value = SampleValue.NewInstance(this.ChannelType); if (value == DataAquisitionConstants.NanValue) Value.Value = double.NaN; else Value.Value = value; } }

        /// <summary>
        /// Convenient wrapper property for a sample value <see cref="Cynerix.MultilabGlobal.Service.General.Sample.SampleValue.OriginalValue"/>
        /// </summary>
        public double OriginalValue { set { if (Value != null) { if (value == DataAquisitionConstants.NanValue) Value.OriginalValue = double.NaN; else Value.OriginalValue = value; } } }

        /// <summary>
        /// Convenient wrapper property for a sample value <see cref="Cynerix.MultilabGlobal.Service.General.Sample.SampleValue.ChannelIsValid"/>
        /// </summary>
        public bool SampleValueValidState { get { return Value == null ? false : Value.ChannelIsValid; } set { if (Value != null) Value.ChannelIsValid = value; } }

        #endregion

        /// <summary>
        /// Saves a instance of a <see cref="ChannelSample"/> to the database.
        /// </summary>
        /// <param name="executer">The <see cref="TransactionalExecuter"/> to use to execute database commands.</param>
        /// <param name="parameters">Parameters (must have a parameter called @ChannelID) to pass to db command. Type: SerializableDictionary</param>
        /// <exception cref="ArgumentException">Thrown if the argument passed as parameter is not written completely.</exception>
        [System.CLSCompliant(false)]
        public override void Save(TransactionalExecuter executer, SerializableDictionary<string, object> parameters = null)
        {
            StringBuilder saveString = new StringBuilder();
            saveString.Append("INSERT INTO Sample (ChannelId, SampleIndex, TimeStamp, Value, OriginalValue, IsValid) ");
            saveString.Append("VALUES (@ChannelId, @SampleIndex, @TimeStamp, @Value, @OriginalValue, @IsValid)");

            SerializableDictionary<string, object> dbParameters = new SerializableDictionary<string, object>();
            // Reads @ChannelId from the caller, the dictionary built by Channel.Save. Value must
            // not be null: every line below dereferences it.
            dbParameters.Add("@ChannelId", parameters["@ChannelId"]);
            dbParameters.Add("@SampleIndex", SampleIndex);
            dbParameters.Add("@TimeStamp", Timestamp);

            // NaN is stored as the sentinel -9999. The Val and OriginalValue setters turn -9999
            // back into NaN on load, so a real measured -9999 also comes back as NaN.
            if(double.IsNaN(Value.Value))
            {
                dbParameters.Add("@Value", DataAquisitionConstants.NanValue);
            }
            else
            {
                dbParameters.Add("@Value", Value.Value);
            }

            if (double.IsNaN(Value.OriginalValue))
            {
                dbParameters.Add("@OriginalValue", DataAquisitionConstants.NanValue);
            }
            else
            {
                dbParameters.Add("@OriginalValue", Value.OriginalValue);
            }

            dbParameters.Add("@IsValid", Value.ChannelIsValid);

            //execute save and get created channel id
            executer.ExecuteSave(saveString.ToString(), dbParameters);

            // Read immediately after the insert so that Value.Save receives this sample's id.
            SampleId = executer.GetScopeIdentity();

            SerializableDictionary<string, object> parametersToPass = new SerializableDictionary<string, object>();
            parametersToPass.Add("@SampleId", SampleId);

            Value.Save(executer, parametersToPass);
        }

        /// <summary>
        /// Returns all samples for a given channel id.
        /// </summary>
        /// <param name="channelId">The id of a channel.</param>
        /// <param name="channelType">The type of a channel. <see cref="ChannelType"/></param>
        /// <param name="channelNumber">The number of a channel.</param>
        /// <returns>All <see cref="ChannelSample"/> instances for a channel.</returns>
        [System.CLSCompliant(false)]
        public static List<ChannelSample> GetByChannelId(int channelId, ChannelType channelType, int channelNumber, DataManager dm = null)
        {
            StringBuilder selectSql = new StringBuilder();

            //IsValid bit,    needs special conversion to 0 and 1.
            //because at assignment to c# bool field it is not directly possible to convert them. 
            selectSql.Append("SELECT     SampleId, ChannelId, SampleIndex, TimeStamp, " + channelNumber + " ChannelNumber, " + (int)channelType + " ChannelType, value Val, OriginalValue OriginalValue, IsValid SampleValueValidState ");
            selectSql.Append("FROM         Sample ");
            selectSql.Append("WHERE     (ChannelId = @channelId) ");
            // Only rows whose SampleIndex is a multiple of 0.1 are returned, for example 0.1 and
            // 0.2 but not 0.15.
            selectSql.Append("AND SampleIndex % 0.1 = 0 ");
            selectSql.Append("ORDER BY SampleIndex ");
            
            SerializableDictionary<string, object> dbParameters = new SerializableDictionary<string, object>();
            dbParameters.Add("@channelId", channelId);

            bool internalDataManager = false;

            //if no data manager was specified -> create new one after that dispose it
            if (dm == null)
            {
                // Same ownership rule as in Channel: only a manager created here is disposed.
                dm = new DataManager(); 
                internalDataManager = true;
            }

            //execute and return the result
            List<ChannelSample> returnVal = dm.ExecuteSelect<ChannelSample>(selectSql.ToString(), dbParameters);
            
            //only dispose if data manager object was created in that method
            if (internalDataManager)
            {
                dm.Dispose();
            }

            return returnVal;
        }
    }
}
