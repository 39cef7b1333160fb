using System;
using System.Collections.Generic;
using System.Data;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine.Map;
using Xunit;

namespace Cynerix.MultilabGlobal.Service.DataEngine.Tests
{
    public class DataEngineTests : IClassFixture<SqlServerStandIn>
    {
        public class Row
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public decimal Value { get; set; }
            public long? Opt { get; set; }
        }

        public DataEngineTests(SqlServerStandIn server)
        {
            // xUnit builds a new instance for each test, so Heat is recreated empty before every
            // one.
            var dm = new DataManager();
            dm.ExecuteStructureCommand("IF OBJECT_ID('Heat') IS NOT NULL DROP TABLE Heat");
            // NOT NULL on HeatNumber is what makes a null insert fail.
            dm.ExecuteStructureCommand("CREATE TABLE Heat (HeatId INT IDENTITY(1,1) PRIMARY KEY, HeatNumber NVARCHAR(20) NOT NULL)");
        }

        private static int HeatCount()
        {
            using (var dm = new DataManager())
            {
                return Convert.ToInt32(dm.ExecuteScalar("SELECT COUNT(*) FROM Heat", null));
            }
        }

        private static SerializableDictionary<string, object> Heat(string number)
        {
            return new SerializableDictionary<string, object> { { "@number", number } };
        }

        [Fact]
        public void BatchSaveRollsBackWhenOneCommandFails()
        {
            var batch = new List<CommandBatch>
            {
                new CommandBatch("INSERT INTO Heat (HeatNumber) VALUES (@number)", Heat("H1")),
                new CommandBatch("INSERT INTO Heat (HeatNumber) VALUES (@number)", Heat(null))
            };

            // The second insert fails, so the first row must be rolled back with it, leaving 0
            // rows.
            Assert.ThrowsAny<Exception>(() => new DataManager().ExecuteSave(batch));
            Assert.Equal(0, HeatCount());
        }

        [Fact]
        public void TransactionalExecuterCommitsOrRollsBack()
        {
            using (var executer = new TransactionalExecuter(IsolationLevel.ReadCommitted))
            {
                executer.ExecuteSave("INSERT INTO Heat (HeatNumber) VALUES (@number)", Heat("H1"));
                // Read inside the same transaction, before anything is committed.
                int id = executer.GetScopeIdentity();
                // Selects run inside the transaction and see the row not yet committed.
                Assert.Equal("H1", executer.ExecuteSelect("SELECT HeatNumber FROM Heat WHERE HeatId = @id",
                    new SerializableDictionary<string, object> { { "@id", id } }).Rows[0][0]);
                // After the failing command, Rollback also undoes the H1 row.
                Assert.ThrowsAny<Exception>(() => executer.ExecuteSave("INSERT INTO Heat (HeatNumber) VALUES (@number)", Heat(null)));
                executer.Rollback();
            }
            Assert.Equal(0, HeatCount());

            using (var executer = new TransactionalExecuter(IsolationLevel.ReadCommitted))
            {
                executer.ExecuteSave("INSERT INTO Heat (HeatNumber) VALUES (@number)", Heat("H2"));
            }
            // Left without Commit: disposing rolls back.
            Assert.Equal(0, HeatCount());

            using (var executer = new TransactionalExecuter(IsolationLevel.ReadCommitted))
            {
                executer.ExecuteSave("INSERT INTO Heat (HeatNumber) VALUES (@number)", Heat("H3"));
                executer.Commit();
            }
            Assert.Equal(1, HeatCount());
        }

        [Fact]
        public void MapperFillsObjectsByColumnName()
        {
            var table = new DataTable();
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Value", typeof(decimal));
            table.Columns.Add("Opt", typeof(long));
            table.Rows.Add(1, "a", 1.25m, 7L);
            // DBNull must map to null in the long? property.
            table.Rows.Add(2, "b", 2.5m, DBNull.Value);

            List<Row> rows = new Mapper().MapDataTableToList<Row>(table);
            // Keyed by the Id column, so byId[2] is the second row.
            SerializableDictionary<int, Row> byId = new Mapper().MapDataTableToDictionary<int, Row>(table, "Id");

            Assert.Equal(new long?[] { 7, null }, new[] { rows[0].Opt, rows[1].Opt });
            Assert.Equal("b", rows[1].Name);
            Assert.Equal(2.5m, byId[2].Value);
        }
    }
}
