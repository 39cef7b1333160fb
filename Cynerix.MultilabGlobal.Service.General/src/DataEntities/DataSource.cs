/*
 * Represents a data source that can be bound to the UI and stored in the DataSource table. Every
 * property setter raises a property-changed notification. SelectById, SelectByVersionId and
 * SelectCurrent read rows and then load each row's PlaceInputPreset through
 * PlaceInputPreset.SelectById, using the same DataManager. Save inserts each entity as a new row
 * under a given PlaceConfigSetId, rewrites the entity's ids in place and returns a map from old to
 * new ids. Save reads the id from the PlaceInputPreset object rather than from PlaceInputPresetId,
 * so entities must have their preset loaded, as the select methods do, before they are saved.
 */
using System.Collections.Generic;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    public class DataSource : DataEntityBase
    {
        /// <summary>
        /// DataSourceId
        /// </summary>
        private int _dataSourceId;
        public int DataSourceId
        {
            get
            {
                return _dataSourceId;
            }
            set
            {
                _dataSourceId = value;
                // The notification is raised on every assignment, including when the new value
                // equals the old one; this setter does not compare the values first.
                OnPropertyChanged("DataSourceId");
            }
        }

        /// <summary>
        /// PlaceConfigSetId
        /// </summary>
        public int PlaceConfigSetId { get; set; }

        /// <summary>
        /// PlaceInputPreset
        /// </summary>
        private PlaceInputPreset _placeInputPreset;
        public PlaceInputPreset PlaceInputPreset
        {
            get
            {
                return _placeInputPreset;
            }
            set
            {
                _placeInputPreset = value;
                OnPropertyChanged("PlaceInputPreset");
            }
        }

        /// <summary>
        /// PlaceInputPresetId
        /// </summary>
        public int PlaceInputPresetId { get; set; }

        /// <summary>
        /// Enabled
        /// </summary>
        private bool _enabled;
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                OnPropertyChanged("Enabled");
            }
        }

        /// <summary>
        /// AvailableOnSystem
        /// </summary>
        private bool _availableOnSystem;
        public bool AvailableOnSystem
        {
            get { return _availableOnSystem; }
            set
            {
                _availableOnSystem = value;
                OnPropertyChanged("AvailableOnSystem");
            }
        }

        /// <summary>
        /// PAN ID
        /// </summary>
        private int _panId;
        /// <summary>
        /// The attribute declares a range of 1 to 42 for PanId, but the setter below stores any
        /// value, so the range is only checked where the validation attributes are evaluated.
        /// </summary>
        [IsInRange(1, 42, "", false)]
        public int PanId
        {
            get { return _panId; }
            set
            {
                _panId = value;
                OnPropertyChanged("PanId");
            }
        }

        /// <summary>
        /// DataSource Output ID
        /// </summary>
        private CommunicationPlace _outputStationsPlaceCharC;
        /// <summary>
        /// The select queries return the OutputStationsPlaceCharC column under this same name so it
        /// maps to this property, and Save passes the property value to the insert unchanged.
        /// </summary>
        public CommunicationPlace OutputStationsPlaceCharC
        {
            get { return _outputStationsPlaceCharC; }
            set
            {
                _outputStationsPlaceCharC = value;
                OnPropertyChanged("OutputStationsPlaceCharC");
            }
        }

        /// <summary>
        /// DataSource Output 2 ID
        /// </summary>
        private CommunicationPlace _outputStationsPlaceCharD;
        public CommunicationPlace OutputStationsPlaceCharD
        {
            get { return _outputStationsPlaceCharD; }
            set
            {
                _outputStationsPlaceCharD = value;
                OnPropertyChanged("OutputStationsPlaceCharD");
            }
        }

        /// <summary>
        /// Selects a <see cref="DataSource"/> by a given Id.
        /// </summary>
        /// <param name="dm">the DataManager for DB access</param>
        /// <param name="configDataSourceId">the id of the DataSource</param>
        /// <returns>found entity</returns>
        /// <exception cref="DatabaseConnectionException">if connection to DB fails</exception>
        /// <exception cref="DatabaseExecutionException">if SQL commands fails</exception>
        public static DataSource SelectById(DataManager dm, int configDataSourceId)
        {
            // SQL
            string selectSql = @"SELECT DataSource_Id DataSourceId, PlaceConfigSet_Id PlaceConfigSetId, PlaceInputPreset_Id PlaceInputPresetId, PanId, IsEnabled 'Enabled', AvailableOnSystem, OutputStationsPlaceCharC, OutputStationsPlaceCharD
                      FROM DataSource
                      WHERE DataSource_ID = @dataSourceId";

            //Parameter
            SerializableDictionary<string, object> parameters = new SerializableDictionary<string, object>()
            {
                {"@dataSourceId", configDataSourceId}
            };

            // Execute
            var dataSource = dm.ExecuteSelectToObject<DataSource>(selectSql, parameters);

            // The preset is loaded through the caller's DataManager using the PlaceInputPreset_Id
            // column read into PlaceInputPresetId, so the returned entity carries the full preset
            // object that Save needs.
            dataSource.PlaceInputPreset = PlaceInputPreset.SelectById(dm, dataSource.PlaceInputPresetId);

            return dataSource;
        }

        /// <summary>
        /// Saves the specified DataSources
        /// </summary>
        /// <param name="transactionalExecuter">the TransactionalExecuter for DB access</param>
        /// <param name="datasources">the <see cref="DataSource"/> entities to save</param>
        /// <param name="newPlaceConfigSetId">the new PlaceConfigSetId for the DataSources</param>
        /// <returns>mapping oldId -> newId</returns>
        /// <exception cref="DatabaseConnectionException">if connection to DB fails</exception>
        /// <exception cref="DatabaseExecutionException">if SQL statement is invalid</exception>
        public static Dictionary<int, int> Save(TransactionalExecuter transactionalExecuter, IEnumerable<DataSource> datasources, int newPlaceConfigSetId)
        {
            // SQL
            var insertSql = @"INSERT INTO DataSource (PlaceConfigSet_Id, PlaceInputPreset_Id, PanId, IsEnabled, AvailableOnSystem, OutputStationsPlaceCharC, OutputStationsPlaceCharD)
                        VALUES (@PlaceConfigSet_Id, @PlaceInputPreset_Id, @PanId, @IsEnabled, @AvailableOnSystem, @OutputStationsPlaceCharC, @OutputStationsPlaceCharD)";

            // The map is keyed by the old DataSourceId, and Dictionary.Add throws on a duplicate
            // key. Two entities with the same old id, for example two unsaved entities that both
            // still have 0, make the call throw after the first of them has already been inserted.
            var result = new Dictionary<int, int>();

            foreach (var dataSource in datasources)
            {
                // The caller's entity is changed in place, so after the loop the passed objects
                // belong to the new PlaceConfigSet.
                dataSource.PlaceConfigSetId = newPlaceConfigSetId;

                // @PlaceInputPreset_Id comes from the PlaceInputPreset object, so an entity whose
                // preset is null fails here with a NullReferenceException, even if
                // PlaceInputPresetId is set.
                var saveParameters = new SerializableDictionary<string, object>
                {
                    { "@PlaceConfigSet_Id", dataSource.PlaceConfigSetId},
                    { "@PlaceInputPreset_Id", dataSource.PlaceInputPreset.PlaceInputPresetId},
                    { "@PanId", dataSource.PanId},
                    { "@IsEnabled", dataSource.Enabled},
                    { "@AvailableOnSystem", dataSource.AvailableOnSystem},
                    { "@OutputStationsPlaceCharC", dataSource.OutputStationsPlaceCharC},
                    { "@OutputStationsPlaceCharD", dataSource.OutputStationsPlaceCharD},
                };

                // Execute
                transactionalExecuter.ExecuteNonQuery(insertSql, saveParameters);
                // The old id is read before it is overwritten below, because it is the key that
                // callers use to relink rows that still refer to the old id.
                var oldId = dataSource.DataSourceId;
                // This is called directly after the insert on the same executer so that it returns
                // the identity generated for the row just inserted.
                var newId = transactionalExecuter.GetScopeIdentity();
                
                // Store "old" and relevant "new" Id, as the DataSourceId is referenced to Sample entity 
                result.Add(oldId, newId);
                // Worked example: an entity with DataSourceId 5 that is inserted as row 17 adds
                // the entry 5 -> 17 to the map, and the entity now reports DataSourceId 17.
                dataSource.DataSourceId = newId;
            }

            // An empty sequence inserts nothing and returns an empty map.
            return result;
        }

        /// <summary>
        /// Selects all DataSources for a given GlobalVersionId
        /// </summary>
        /// <param name="versionId">the GlobalVersionId</param>
        /// <returns>the found entities</returns>
        /// <exception cref="DatabaseConnectionException">if connection to DB fails</exception>
        /// <exception cref="DatabaseExecutionException">if SQL commands fails</exception>
        public static List<DataSource> SelectByVersionId(int versionId)
        {
            // SQL
            var selectSql = @"SELECT ds.DataSource_Id DataSourceId, PlaceConfigSet_Id PlaceConfigSetId, PlaceInputPreset_Id PlaceInputPresetId, PanId, IsEnabled 'Enabled', AvailableOnSystem, OutputStationsPlaceCharC, OutputStationsPlaceCharD
                        FROM DataSource ds
                        INNER JOIN PlaceConfigSet pcs ON ds.PlaceConfigSet_ID = pcs.PlaceConfigSetId
                        INNER JOIN InstrumentParamNamedSetVerion v ON v.PlaceConfigSetId = pcs.PlaceConfigSetId
                        WHERE v.VersionSetId = @versionId";

            // Parameters
            var parameters = new SerializableDictionary<string, object>
                                 {
                                     { "@versionId", versionId }
                                 };

            // Select and return
            using (var dataManager = new DataManager())
            {
                // The join through PlaceConfigSet and InstrumentParamNamedSetVerion limits the
                // result to the data sources of the PlaceConfigSet linked to the requested
                // VersionSetId.
                var datasources = dataManager.ExecuteSelect<DataSource>(selectSql, parameters);
                foreach (var datasource in datasources)
                {
                    // One extra preset query runs for each data source, inside the using block so
                    // that the DataManager is still open.
                    datasource.PlaceInputPreset = PlaceInputPreset.SelectById(dataManager, datasource.PlaceInputPresetId);
                }

                // The return sits inside the using block, so the DataManager is disposed only
                // after all presets have been loaded.
                return datasources;
            }
        }

        /// <summary>
        /// Select DataSources for Current Configuration
        /// </summary>
        /// <returns>DataSources for current configuration</returns>
        public static List<DataSource> SelectCurrent()
        {
            // SQL
            var selectSql = @"SELECT ds.DataSource_Id DataSourceId, PlaceConfigSet_Id PlaceConfigSetId, PlaceInputPreset_Id PlaceInputPresetId, PanId, IsEnabled 'Enabled', AvailableOnSystem, OutputStationsPlaceCharC, OutputStationsPlaceCharD
                        FROM DataSource ds
                        INNER JOIN PlaceConfigSet pcs ON ds.PlaceConfigSet_ID = pcs.PlaceConfigSetId
                        INNER JOIN InstrumentParamNamedSetVerion v ON v.PlaceConfigSetId = pcs.PlaceConfigSetId
                        INNER JOIN Config c ON v.VersionSetId = c.CurrentParamVersionId
                        WHERE c.IsCurrentlyActive = 1";
            
            // Select and return
            using (var dataManager = new DataManager())
            {
                // The query has no parameters, so an empty dictionary is passed. The rows are
                // limited to the version set referenced by CurrentParamVersionId of the Config
                // rows whose IsCurrentlyActive is 1.
                var datasources = dataManager.ExecuteSelect<DataSource>(selectSql, new SerializableDictionary<string, object>());
                foreach (var datasource in datasources)
                {
                    // As in SelectByVersionId, each data source gets its preset through the same
                    // open DataManager, so the entities returned are ready for Save.
                    datasource.PlaceInputPreset = PlaceInputPreset.SelectById(dataManager, datasource.PlaceInputPresetId);
                }

                // An empty result returns an empty list without running any preset query.
                return datasources;
            }
        }
    }
}
