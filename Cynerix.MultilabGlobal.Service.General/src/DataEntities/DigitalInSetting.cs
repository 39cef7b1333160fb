using System;
using System.Linq;
using System.Text;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    public class DigitalInSetting : DataEntityBase
    {
        #region Properties

        /// <summary>
        /// Are input settings in form of high == true possible
        /// </summary>
        private bool _useInverseLogic;
        public bool UseInverseLogic
        {
            get
            {
                return _useInverseLogic;
            }
            set
            {
                _useInverseLogic = value;
                OnPropertyChanged(() => UseInverseLogic);
            }
        }

        /// <summary>
        /// Should result be inverted
        /// </summary>
        private bool _invertResult;
        public bool InvertResult
        {
            get
            {
                return _invertResult;
            }
            set
            {
                _invertResult = value;
                OnPropertyChanged(() => InvertResult);
            }
        }

        #endregion Properties

        #region methods

        /// <summary>
        /// Selects a <see cref="DigitalInSetting"/> by a given CommunicationId.
        /// </summary>
        /// <param name="communicationId">The communication id</param>
        /// <returns>A DigitalInSetting object found, null otherwise</returns>
        /// <exception cref="DatabaseExecutionException">Thrown if the db execution resulted in an error (ADO.NET exceptions).</exception>
        /// <exception cref="DatabaseConnectionException">Thrown if the db connection could not be opened (ADO.NET exceptions).</exception> 
        public static DigitalInSetting SelectByCommunicationId(int communicationId)
        {
            // SQL
            string selectSql = @"SELECT CommunicationId, UseInverseLogic, InvertResult FROM DigitalInSetting WHERE CommunicationId = @CommunicationId";
            SerializableDictionary<string, object> dbParameters = new SerializableDictionary<string, object>
                                           {
                                               { "@CommunicationId", communicationId }
                                           }; 

            using (var dm = new DataManager())
            {
                // The selected columns are CommunicationId, UseInverseLogic and InvertResult. This
                // class has no CommunicationId property, so that column maps to nothing here.
                return dm.ExecuteSelectToObject<DigitalInSetting>(selectSql, dbParameters);
            }
        }

        /// <summary>
        /// Saves a instance of an <see cref="DigitalInSetting" /> to the database.
        /// </summary>
        /// <param name="executer">The <see cref="TransactionalExecuter" /> to use to execute database commands</param>
        /// <param name="parameters">Parameters must contain a key "commId" holding the communication id to pass to db command.</param>
        /// <exception cref="DatabaseConnectionException">If connection to DB fails.</exception>
        /// <exception cref="DatabaseExecutionException">Thrown if something could not be send to the database or the execution resulted in an error (ADO.NET exceptions)</exception>
        /// <exception cref="System.InvalidOperationException">if no commId is on parameters</exception>
        public override void Save(TransactionalExecuter executer, SerializableDictionary<string, object> parameters = null)
        {
            // Parameter validation
            if (parameters == null || !parameters.ContainsKey("commId"))
            {
                // The null check comes first, so a null dictionary throws this exception rather
                // than a null reference.
                throw new InvalidOperationException("Missing CommunicationId");
            }

            // SQL
            StringBuilder saveSql = new StringBuilder();
            // Insert only. Saving twice for the same communication id adds a second row, and what
            // that does depends on the table's constraints.
            saveSql.Append("INSERT INTO DigitalInSetting(CommunicationId, UseInverseLogic, InvertResult)");
            saveSql.Append(" VALUES (@commId, @UseInverseLogic, @InvertResult)");

            var dbParameters = new SerializableDictionary<string, object> 
                                                {
                                                    { "@commId", parameters["commId"] },
                                                    { "@UseInverseLogic", this.UseInverseLogic },
                                                    { "@InvertResult", this.InvertResult }
                                                };

            // execute save.
            executer.ExecuteSave(saveSql.ToString(), dbParameters);
        }

        #endregion methods
    }
}
