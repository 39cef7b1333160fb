namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    using System;
    using Cynerix.MultilabGlobal.CustomCollections;
    using Cynerix.MultilabGlobal.Service.DataEngine;

    /// <summary>
    /// This class holds the settings for the automatic XML export feature (automatic storage of measurement values in XML format).
    /// </summary>
    /// <remarks>
    /// Functionality is defined in new class, data is stays within this class as there is already a dependency from other components.
    /// </remarks>
    [Serializable]
    public class AutomaticXmlExportSettings : DataEntityBase
    {
        #region Properties

        /// <summary>
        /// Gets or sets the ID in database.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the automatic XML export feature is enabled (or disabled).
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets the directory, the XML files are stored into.
        /// </summary>
        public string Directory { get; set; }

        /// <summary>
        /// Gets or sets the start of the file name for the XML file.
        /// </summary>
        public string Filename { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Synchronously retrieves the data from the database.
        /// </summary>
        /// <returns>The settings retrieved from the database.</returns>
        public static AutomaticXmlExportSettings GetSettings()
        {
            AutomaticXmlExportSettings settings = null;

            // Only the first row is read, and the query has no ORDER BY, so the table is treated
            // as holding a single row.
            var selectSql = @"SELECT TOP (1) Id, Enabled, Directory, Filename FROM AutomaticXmlExportSettings ";

            using (var dm = new DataManager())
            {
                // The null initial value stays as the return value if the select maps no row.
                settings = dm.ExecuteSelectToObject<AutomaticXmlExportSettings>(selectSql);
            }

            return settings;
        }

        /// <summary>
        /// Saves the data to the database.
        /// </summary>
        /// <param name="executer">The <see cref="TransactionalExecuter">data manager</see> object to use to execute database commands with.</param>
        /// <param name="parameters">Parameters (optional) to pass to db command.</param>
        /// <exception cref="DatabaseExecutionException">Thrown if something could not be send to the database or the execution resulted in an error (ADO.NET exceptions).</exception>
        /// <exception cref="DatabaseConnectionException">Thrown if the database connection could not be opened (ADO.NET exceptions).</exception>
        /// <exception cref="System.ArgumentNullException">If <paramref name="executer"/> is a null pointer.</exception>
        public override void Save(TransactionalExecuter executer, SerializableDictionary<string, object> parameters = null)
        {
            // This is an UPDATE only. If no row has this Id, nothing is written and no error comes
            // from this method, so the row must already exist.
            var updateSql = @"UPDATE AutomaticXmlExportSettings
                            SET Enabled = @Enabled,
                                Directory = @Directory,
                                Filename = @Filename
                            WHERE Id = @Id";

            var dbParameters = new SerializableDictionary<string, object>
                                        {
                                            { "@Id", this.Id }, 
                                            { "@Enabled", this.Enabled },
                                            { "@Directory", this.Directory },
                                            { "@Filename", this.Filename },
                                        };

            executer.ExecuteSave(updateSql, dbParameters);
        }

        #endregion Methods
    }
}
