/*
 * Persists and reads the list of system components kept in the SystemComponent table.
 * SaveCurrentList replaces the whole table with the given list inside one read-committed
 * transaction. SelectAll reads every row back as entities through DataManager.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Text;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    public class SystemComponentEntity : DataEntityBase
    {
        public int SystemComponentId { get; set; }
        public SystemComponentType TypeId { get; set; }
        public string FriendlyName { get; set; }
        public bool IsPresent { get; set; }

        /// <summary>
        /// Deletes every row, then inserts each component in turn, all in one transaction. The
        /// table ends up holding exactly the given list, or nothing if the list is empty. A null
        /// list throws inside the try, after the delete, and is handled like any other failure.
        /// </summary>
        public static void SaveCurrentList(List<SystemComponentEntity> components)
        {
            TransactionalExecuter executer = new TransactionalExecuter(IsolationLevel.ReadCommitted);

            try
            {
                executer.BeginTransaction();

                StringBuilder deleteCommandBuilder = new StringBuilder();
                deleteCommandBuilder.Append(@"DELETE ");
                deleteCommandBuilder.Append(@"FROM SystemComponent ");

                executer.ExecuteNonQuery(deleteCommandBuilder.ToString(), (SerializableDictionary<string, object>)null, 30);

                components.ForEach(x =>
                {
                    StringBuilder commandBuilder = new StringBuilder();
                    commandBuilder.Append(@"INSERT INTO SystemComponent (SystemComponentId, TypeId, FriendlyName, IsPresent) ");
                    commandBuilder.Append(@"VALUES (@id, @typeId,  @name, @isPresent) ");
                    // Values are sent as named parameters rather than written into the SQL text. A
                    // new command and a new parameter dictionary are built for each component.
                    executer.ExecuteSave(commandBuilder.ToString(),
                        new SerializableDictionary<string, object>
                    {
                        {"@id", x.SystemComponentId},
                        {"@typeId",  x.TypeId},
                        {"@name", x.FriendlyName},
                        {"@isPresent", x.IsPresent}
                    });
                });

                executer.Commit();
            }
            catch (System.Exception ex)
            {
                // On any exception the error is logged and the transaction is rolled back, which
                // undoes the delete too. The exception is not rethrown, so a caller cannot tell a
                // failed save from a successful one.
                MlgLogger.Instance.WriteLogEntryAssync(ex, " SaveCurrentList(List<SystemComponentEntity> components) ", TraceEventType.Error, PriorityFilter.LicenseService);
                executer.Rollback();
            }
        }

        public static List<SystemComponentEntity> SelectAll()
        {
            List<SystemComponentEntity> components = new List<SystemComponentEntity>();

            StringBuilder commandBuilder = new StringBuilder();
            commandBuilder.Append(@"SELECT * ");
            commandBuilder.Append(@"FROM SystemComponent");

            // DataManager is disposed when the block ends, and no transaction is passed. The empty
            // list created above is replaced by the returned one.
            using (DataManager dm = new DataManager())
            {
                components = dm.ExecuteSelect<SystemComponentEntity>(commandBuilder.ToString(), (SerializableDictionary<string, object>)null, (SqlTransaction)null);
            }

            return components;
        }
    }
}
