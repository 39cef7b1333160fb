using System;
using Cynerix.MultilabGlobal.Service.DataEngine;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// The schema version of the settings database: table DatabaseVersion gets a row for every
    /// version reached, so the latest row is the current version.
    /// </summary>
    public static class DatabaseVersion
    {
        public static Version GetLatestDatabaseVersion()
        {
            using (DataManager dataManager = new DataManager())
            {
                return new Version((string)dataManager.ExecuteScalar("SELECT TOP (1) Version FROM DatabaseVersion ORDER BY DatabaseVersionId DESC", null));
            }
        }
    }
}
