using System;
using System.Collections.Generic;
using System.Data;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// The outcome of one hardware test: the state of every component checked, stored as a set
    /// (tables HardwareTestResultSet and HardwareTestResult) so the latest test can be shown again.
    /// </summary>
    public class HardwareTestResults
    {
        public List<Hardware.HardwareComponent> Components { get; set; } = new List<Hardware.HardwareComponent>();

        /// <summary>
        /// Defaults to the moment the object is created, which is the time stored by SaveSet.
        /// </summary>
        public DateTime Timestamp { get; set; } = DateTime.Now;

        /// <summary>
        /// The set row and all component rows go through one transaction. Commit is reached only
        /// after every insert has run.
        /// </summary>
        public void SaveSet()
        {
            using (TransactionalExecuter executer = new TransactionalExecuter(IsolationLevel.ReadCommitted))
            {
                executer.ExecuteSave("INSERT INTO HardwareTestResultSet (Timestamp) VALUES (@timestamp)",
                    new SerializableDictionary<string, object> { { "@timestamp", Timestamp } });
                // Must be read directly after the set insert and before any component insert,
                // because every component row stores this id as SetId.
                int setId = executer.GetScopeIdentity();

                // An empty Components list stores a set with no result rows.
                foreach (Hardware.HardwareComponent component in Components)
                {
                    executer.ExecuteSave(
                        "INSERT INTO HardwareTestResult (SetId, HardwareComponentType, InstallState, OperationalState, HardwareVersion, SoftwareVersion, IsInUse) " +
                        "VALUES (@setId, @type, @install, @operational, @hardware, @software, @inUse)",
                        new SerializableDictionary<string, object>
                        {
                            { "@setId", setId },
                            { "@type", (int)component.HardwareComponentType },
                            { "@install", (int)component.InstallState },
                            { "@operational", (int)component.OperationalState },
                            { "@hardware", component.HardwareVersion },
                            { "@software", component.SoftwareVersion },
                            { "@inUse", component.IsInUse }
                        });
                }

                executer.Commit();
            }
        }

        /// <summary>
        /// The last saved test; without any, a result with no components.
        /// </summary>
        public static HardwareTestResults GetLatestTestResults()
        {
            using (DataManager dm = new DataManager())
            {
                HardwareTestResults results = dm.ExecuteSelectToObject<HardwareTestResults>(
                    "SELECT Timestamp FROM HardwareTestResultSet WHERE SetId = (SELECT MAX(SetId) FROM HardwareTestResultSet)");
                if (results == null)
                    return new HardwareTestResults();

                results.Components = dm.ExecuteSelect<Hardware.HardwareComponent>(
                    "SELECT HardwareComponentType, InstallState, OperationalState, HardwareVersion, SoftwareVersion, IsInUse " +
                    "FROM HardwareTestResult WHERE SetId = (SELECT MAX(SetId) FROM HardwareTestResultSet)");
                return results;
            }
        }
    }
}
