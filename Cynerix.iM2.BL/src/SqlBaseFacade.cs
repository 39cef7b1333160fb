/*
 * Bulk-inserts an object graph into SQL Server inside a single transaction. BulkSave opens the
 * connection and transaction, then BulkSaveChildren maps the destination table's entity metadata
 * to SqlBulkCopy columns, writes the rows and reads the table's current identity. It then recurses
 * into qualifying navigation properties, stamping each child's parent-ID property with an identity
 * value inferred for its parent. Every recursive call shares the same connection and transaction,
 * so the single commit covers all tables. Failures are logged and returned as a message string
 * rather than thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using Cynerix.iM2.Logging;
using Microsoft.Samples.EntityDataReader;

namespace Cynerix.iM2.BL
{
    /// <summary>
    /// Represents an abstraction of an entity framework dll for a specific context
    /// </summary>
    public class SqlBaseFacade : BaseFacade
    {
        public SqlBaseFacade(string entityName) : base(entityName)
        {
        }

        public string BulkSave<T>(IEnumerable<T> items) 
        {
            // The CLR type name of T is used as the destination table name, so the entity class
            // and its table must share a name.
            return BulkSave(items, typeof(T).Name);
        }
        
        public string BulkSave<T>(IEnumerable<T> items, string destinationTableName) 
        {
            // Stays empty on success, so callers detect failure by a non-empty return value.
            string exceptionMessage = string.Empty;

            // Open  a SQLConnection for Bulk Insert
            using (SqlConnection sourceConnection = new SqlConnection(GetConnectionstring()))
            {
                sourceConnection.Open();
                SqlTransaction transaction = null;

                try
                {
                    transaction = sourceConnection.BeginTransaction();
                    // An empty parentName at the top level means no navigation member is skipped
                    // as a link back to a parent.
                    BulkSaveChildren(items, destinationTableName, string.Empty, sourceConnection, transaction);
                    transaction.Commit();
                }
                catch (Exception exception)
                {
                    // Any failure at any depth undoes every table written in this call; when
                    // BeginTransaction itself failed there is nothing to undo.
                    transaction?.Rollback();
                    exceptionMessage = string.Format("Error on bulk inserting samples in DB. {0}, {1}", exception.Message, exception.InnerException);
                    SyncLogger.WriteLogEntry(exception, "Error on bulk inserting samples in DB");
                }
                finally
                {
                    if (transaction != null)
                    {
                        transaction.Dispose();
                    }
                }
            }

            return exceptionMessage;
        }

        /// <summary>
        /// Writes items into destinationTableName, then, for each qualifying navigation property,
        /// writes every item's related objects into their own table. parentName is the navigation
        /// member that leads back to the calling type; it is skipped so that parents are not
        /// written again.
        /// </summary>
        private void BulkSaveChildren<T>(IEnumerable<T> items, string destinationTableName, string parentName, SqlConnection connection, SqlTransaction transaction)
        {
            // Passing the transaction enlists the copy in the caller's transaction, and TableLock
            // takes a bulk update lock on the table for the duration of the copy.
            var bulkCopy = new SqlBulkCopy(connection, SqlBulkCopyOptions.TableLock, transaction);
            bulkCopy.DestinationTableName = destinationTableName;

            EntityDataReaderOptions edrOptions = EntityDataReaderOptions.Default;
            edrOptions.FlattenRelatedObjects = true;
            EntityDataReader<T> edr = new EntityDataReader<T>(items, edrOptions);

            IDataReader reader = items.AsDataReader();

            EntityTypeBase columnNames = GetColumnNames(destinationTableName);
            List<EdmMember> nextMemberGenerations = new List<EdmMember>();

            for (int i = 0; i < columnNames.Members.Count; i++)
            {
                EdmMember member = columnNames.Members[i];
                // Key members get no mapping, so the server generates their identity values; the
                // parent-ID inference below depends on this.
                if (!columnNames.KeyMembers.Contains(member))
                {
                    var columnType = member.TypeUsage.EdmType;
                    if (columnType is ComplexType)
                    {
                        foreach (var complexProperty in ((ComplexType)columnType).Properties)
                        {
                            // A complex member maps to columns named member_property, for example
                            // Address plus City gives Address_City.
                            string columnName = string.Format("{0}_{1}", member.Name, complexProperty.Name);
                            bulkCopy.ColumnMappings.Add(columnName, columnName);
                        }
                    }
                    else if (member is NavigationProperty)
                    {
                        var nextGeneration = member as NavigationProperty;
                        // Skips navigations that point to the same type, the one leading back to
                        // the parent, and any whose target multiplicity is One.
                        if (!nextGeneration.ToEndMember.Name.Equals(typeof(T).Name) && !member.Name.Equals(parentName) &&
                            nextGeneration.ToEndMember.RelationshipMultiplicity != RelationshipMultiplicity.One)
                        {
                            nextMemberGenerations.Add(member);
                        }
                    }
                    else
                    {
                        // Once any mapping is added, SqlBulkCopy copies only the mapped columns.
                        bulkCopy.ColumnMappings.Add(member.Name, member.Name);
                    }
                }
            }

            bulkCopy.WriteToServer(edr);
            // IDENT_CURRENT returns the last identity value generated for the table, which is read
            // here after the write.
            int lastIdentity = this.GetIdentity(destinationTableName, connection, transaction);

            // Now write all the dependants
            foreach (NavigationProperty navigationProperty in nextMemberGenerations)
            {
                // The child type is resolved from the end member's name within T's namespace and
                // assembly.
                Type type = Type.GetType(string.Format("{0}.{1}, {2}", typeof(T).Namespace, navigationProperty.ToEndMember.Name, typeof(T).Assembly.FullName));
                // Treats the items as having received consecutive identities ending at
                // lastIdentity, in enumeration order. For example, 3 items and lastIdentity 10
                // start the counter at 7, so the items get 8, 9 and 10.
                int counter = lastIdentity - items.Count();
                
                    foreach (var item in items)
                    {
                        counter++;
                        dynamic list = typeof(T).GetProperty(navigationProperty.Name).GetValue(item, null);
                        if (list != null)
                        {
                            // A typed List of the child type is built per parent so that the
                            // reflective recursive call receives a matching IEnumerable. Each
                            // parent's children therefore get a separate bulk copy.
                            IList childrenList = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type));

                            int count = 0;

                            // A non-collection navigation value has no Count, and the catch wraps
                            // it as a one-item list.
                            try
                            {
                                count = list.Count;
                            }
                            catch
                            {
                                object singleObject = list;
                                list = new List<object>();
                                list.Add(singleObject);
                                count = 1;
                            }

                            for (int i = 0; i < count; i++)
                            {
                                var child = list[i];
                                // The foreign key is found as the parent type name plus "ID", for
                                // example OrderID for a parent Order.
                                var parentProperty = type.GetProperty(typeof(T).Name + "ID");
                                parentProperty.SetValue(child, counter, null);
                                childrenList.Add(child);
                            }

                            ((MethodInfo)typeof(SqlBaseFacade).GetMember("BulkSaveChildren", MemberTypes.Method, BindingFlags.NonPublic | BindingFlags.Instance).FirstOrDefault()).MakeGenericMethod(type).Invoke(this, new object[] { childrenList, type.Name, typeof(T).Name, connection, transaction });
                        }
                    }
            }
        }

        private int GetIdentity(string tableName, SqlConnection connection, SqlTransaction transaction)
        {
            int identity = 0;
            using (SqlCommand identityCommand = connection.CreateCommand())
            {
                identityCommand.CommandText = "SELECT IDENT_CURRENT(@tableName)";
                // A null table name is sent as DBNull, since a null parameter value is not
                // accepted by SqlClient.
                identityCommand.Parameters.AddWithValue("@tableName", (object)tableName ?? DBNull.Value);
                // SqlClient requires commands on a connection with an open transaction to be
                // enlisted in that transaction.
                identityCommand.Transaction = transaction;

                identity = Convert.ToInt32(identityCommand.ExecuteScalar());
            }
            return identity;
        }
    }
}
