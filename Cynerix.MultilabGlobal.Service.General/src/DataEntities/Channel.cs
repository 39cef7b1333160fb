using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.Channel;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// This class represents a channel on a <see cref="Cynerix.MultilabGlobal.Service.DataEngine.Device1"/> instance.
    /// </summary>
    [System.Runtime.Serialization.KnownType(typeof(ChannelSample))]
    [System.Runtime.Serialization.KnownType(typeof(ChannelType))]
    [System.Runtime.Serialization.KnownType(typeof(EvaluatedResult))]
    public class Channel : DataEntityBase
    {
        #region Members

        private List<ChannelSample> _samples = new List<ChannelSample>();
        
        private List<EvaluatedResult> _evaluatedResults = new List<EvaluatedResult>();

        #endregion

        #region Properties

        /// <summary>
        /// The id of a channel. 
        /// </summary>
        public int ChannelId { get; set; }        
        /// <summary>
        /// The number / address of a channel.
        /// </summary>
        public int ChannelNumber { get; set; }
        /// <summary>
        /// The type of a channel . <see cref="Cynerix.MultilabGlobal.Service.General.Channel.ChannelType"/>
        /// </summary>
        public ChannelType ChannelType { get; set; }

        /// <summary>
        /// The samples of the current channel.
        /// </summary>
        public List<ChannelSample> Samples
        {
            get { return _samples; }
            set { _samples = value; }
        }

        /// <summary>
        /// The evaluated result of a channel.
        /// </summary>
        public List<EvaluatedResult> EvaluatedResults
        {
            get { return _evaluatedResults; }
            set { _evaluatedResults = value; }
        }

        /// <summary>
        /// The error code of a channel. <see cref="ErrorCode"/> 
        /// </summary>
        public ErrorCode ChannelErrorCode { get; set; }

        #endregion

        #region Methods
        /// <summary>
        /// A new channel starts as error free. The error code is written to the ErrorId column as
        /// its integer value on save.
        /// </summary>
        public Channel()
        {
            ChannelErrorCode = ErrorCode.NO_ERROR;
        }

        /// <summary>
        /// Saves a instance of a <see cref="Channel"/> and all subitem (<see cref="ChannelSample"/>) to the database.
        /// After a succesfull call of the method the id of the channel entity is set.
        /// </summary>
        /// <param name="executer">The <see cref="TransactionalExecuter"/> to use to execute database commands.</param>
        /// <param name="parameters">Parameters (must have a parameter called @MeasurementId) to pass to db command. Type: SerializableDictionary</param>
        /// <exception cref="ArgumentException">Thrown if the argument passed as parameter is not written completely.</exception>
        [System.CLSCompliant(false)]
        public override void Save(TransactionalExecuter executer, SerializableDictionary<string, object> parameters = null)
        {
            StringBuilder saveString = new StringBuilder();
            saveString.Append("INSERT INTO CHANNEL (MeasurementId, ChannelNumber, ChannelTypeId, ErrorId)");
            saveString.Append("VALUES (@MeasurementId, @ChannelNumber, @ChannelTypeId, @ErrorId)");

            // Only @MeasurementId is read from the caller's parameters. A null dictionary or a
            // missing key throws before any insert runs.
            SerializableDictionary<string, object> dbParameters = new SerializableDictionary<string,object>();
            dbParameters.Add("@MeasurementId", parameters["@MeasurementId"]);
            dbParameters.Add("@ChannelNumber", ChannelNumber);
            // Both enums are stored as their underlying integers, so renumbering ChannelType or
            // ErrorCode changes the meaning of existing rows.
            dbParameters.Add("@ChannelTypeId", (int)ChannelType);
            dbParameters.Add("@ErrorId", (int)ChannelErrorCode);

            executer.ExecuteSave(saveString.ToString(), dbParameters);

            // The identity must be read right after this insert and before any child insert. A
            // later insert would change the scope identity, and the samples would then point at
            // the wrong channel.
            ChannelId = executer.GetScopeIdentity();

            // Children get a fresh dictionary that holds only the new channel id. They never see
            // the measurement id.
            SerializableDictionary<string, object> parametersToPass = new SerializableDictionary<string, object>();
            parametersToPass.Add("@ChannelId", ChannelId);

            //save all samples
            this.Samples.ForEach(delegate(ChannelSample sample)
            {
                sample.Save(executer, parametersToPass);
            });

            //save all evaluated results
            this.EvaluatedResults.ForEach(delegate(EvaluatedResult result)
            {
                result.Save(executer, parametersToPass);
            });
        }

        /// <summary>
        /// Returns all channels for a given measurement id.
        /// </summary>
        /// <param name="measurementId">The id of a measurement.</param>
        /// <returns>All <see cref="Channel"/> instances for a measurement.</returns>
        [System.CLSCompliant(false)]
        public static List<Channel> GetByMeasurementId(int measurementId, DataManager dm = null)
        {
            StringBuilder selectSql = new StringBuilder();
            selectSql.Append("SELECT     ChannelId, ChannelNumber, ChannelTypeId AS ChannelType, ErrorId As ChannelErrorCode ");
            selectSql.Append("FROM         Channel ");
            // Channels come back ordered by number. The aliases match the property names so that
            // ExecuteSelect can map the columns, and ErrorId maps back onto ChannelErrorCode.
            selectSql.Append("WHERE     (MeasurementId = @mId) ORDER BY ChannelNumber ");

            SerializableDictionary<string, object> dbParameters = new SerializableDictionary<string, object>();
            dbParameters.Add("@mId", measurementId);

            // A caller-supplied DataManager stays open and remains owned by the caller. Only one
            // created here is disposed.
            bool internalDataManager = false;

            //if no data manager was specified -> create new one after that dispose it
            if (dm == null)
            {
                dm = new DataManager();
                internalDataManager = true;
            }

            //execute and return the result
            List<Channel> returnVal = dm.ExecuteSelect<Channel>(selectSql.ToString(), dbParameters);

            //only dispose if data manager object was created in that method
            if (internalDataManager)
            {
                // Dispose is not in a finally block, so if ExecuteSelect throws, the internally
                // created manager is not disposed.
                dm.Dispose();
            }

            return returnVal;
        }

        #endregion
    }
}
