namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    using Cynerix.MultilabGlobal.CustomCollections;
    using Cynerix.MultilabGlobal.Service.DataEngine;
    using Cynerix.MultilabGlobal.Service.General.Place;
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Text;

    /// <summary>
    /// Class defining a place configuration used in DI and LI
    /// </summary>
    public class PlaceConfig : DataEntityBase
    {
        /// <summary>
        /// The _ place config id
        /// </summary>
        private int _placeConfigId;

        /// <summary>
        /// The _ place sequence id
        /// </summary>
        private int _placeSequenceId;

        /// <summary>
        /// The _ description
        /// </summary>
        private string _description;

        /// <summary>
        /// The is enabled
        /// </summary>
        private bool _isEnabled;

        /// <summary>
        /// The is quikTap mode
        /// </summary>
        private bool _isQuikTapMode;

        /// <summary>
        /// The _use for auto lance
        /// </summary>
        private bool _useForAutoLance;

        /// <summary>
        /// Gets or sets PlaceConfigId
        /// </summary>
        public int PlaceConfigId
        {
            get { return this._placeConfigId; }
            set { this._placeConfigId = value; }
        }

        /// <summary>
        /// Gets or sets PlaceSequenceId
        /// </summary>
        public int PlaceSequenceId
        {
            get { return this._placeSequenceId; }
            set { this._placeSequenceId = value; }
        }

        /// <summary>
        /// Gets or sets Description
        /// </summary>
        public string Description
        {
            get { return this._description; }
            set { this._description = value; }
        }

        /// <summary>
        /// Gets the place enum value.
        /// </summary>
        public Places PlaceEnumValue
        {
            get
            {
                // The sequence id is cast straight to the enum; a number with no matching Places
                // member still casts, with no check.
                return (Places)this._placeSequenceId;
            }
        }

        /// <summary>
        /// Gets or sets the place name.
        /// </summary>
        public string PlaceName { get; set; }

        /// <summary>
        /// Gets or sets the place character.
        /// </summary>
        public PlaceChar PlaceCharacter { get; set; }
         
        /// <summary>
        /// Gets or sets a value indicating whether this place is enabled
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return this._isEnabled;
            }
            set
            {
                // Notification fires only when the value actually changes.
                if (_isEnabled != value)
                {
                    this._isEnabled = value;
                    this.OnPropertyChanged("IsEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this place is quikTap mode
        /// </summary>
        public bool IsQuikTapMode
        {
            get
            {
                return this._isQuikTapMode;
            }
            set
            {
                this._isQuikTapMode = value;
                this.OnPropertyChanged(() => this.IsQuikTapMode);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [use for auto lance].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [use for auto lance]; otherwise, <c>false</c>.
        /// </value>
        public bool UseForAutoLance
        {
            get
            {
                return this._useForAutoLance;
            }
            set
            {
                this._useForAutoLance = value;
                this.OnPropertyChanged("UseForAutoLance");
            }
        }
        
        /// <summary>
        /// Gets or sets the data source, containing information on how data is obtained.
        /// </summary>
        public DataSource DataSource { get; set; }

        /// <summary>
        /// Gets or sets the data source id.
        /// </summary>
        public int DataSourceId { get; set; }

        /// <summary>
        /// Inserts the place config.
        /// </summary>
        /// <param name="executer">
        /// The executer.
        /// </param>
        /// <param name="setId">
        /// The set id.
        /// </param>
        /// <returns>
        /// Returns the scope identity (ID).
        /// </returns>
        [CLSCompliant(false)]
        public int InsertPlaceConfig(TransactionalExecuter executer, int setId)
        {
            StringBuilder query = new StringBuilder();
            
            query.Append("INSERT INTO PlaceConfig (DataSource_ID, PlaceSequenceId, PlaceConfigDescription, PlaceName, ");
            query.Append(" PlaceCharacterId, IsEnabled, UseForAutoLance, IsQuikTapMode) ");
            // PortNumber and WiredWireless are not inserted; the place is tied to its data source
            // through DataSource_ID.
            query.Append("VALUES (@DataSource_ID, @sequenceId, @desc, @name, @character, @enabled, @useForAutoLance, @isQuikTapMode )");
            
            var dictionary = new SerializableDictionary<string, object>
                        {
                            { "@DataSource_ID", this.DataSourceId },
                            { "@sequenceId", this.PlaceSequenceId },
                            { "@desc", this.Description },
                            { "@name", this.PlaceName },
                            { "@character", this.PlaceCharacter },
                            { "@enabled", this.IsEnabled },
                            { "@useForAutoLance", this.UseForAutoLance },
                            { "@isQuikTapMode", this.IsQuikTapMode }
                        };

            executer.ExecuteSave(query.ToString(), dictionary);
            // Returns the identity of the row just inserted; this relies on both calls running in
            // the same executer scope.
            return executer.GetScopeIdentity();
        }

        /// <summary>
        /// Customs the equals.
        /// </summary>
        /// <param name="obj">
        /// The object.
        /// </param>
        /// <returns>
        /// True if all parameters of both objects are equal (except whats used in base.CustomEquals).
        /// </returns>
        public override bool CustomEquals(object obj)
        {
            // obj must be a PlaceConfig with a non-null DataSource, and so must this object;
            // otherwise the cast or member access throws. A null obj passes the cast and then
            // throws on access.
            PlaceConfig actPlaceConfig = (PlaceConfig)obj;
            // Only sequence, pan id, input preset, enabled state and character are compared. Name,
            // description, auto-lance and quick-tap mode make no difference.
            return this._placeSequenceId == actPlaceConfig._placeSequenceId
                && this.DataSource.PanId == actPlaceConfig.DataSource.PanId
                && this.DataSource.PlaceInputPresetId == actPlaceConfig.DataSource.PlaceInputPresetId
                && this.IsEnabled == actPlaceConfig.IsEnabled
                && this.PlaceCharacter == actPlaceConfig.PlaceCharacter;
        }

        /// <summary>
        /// Gets all places.
        /// </summary>
        /// <param name="transactionalExecuter">
        /// The transactional executer.
        /// </param>
        /// <returns>
        /// Returns an array of all places.
        /// </returns>
        public static PlaceConfig[] SelectAll(TransactionalExecuter transactionalExecuter)
        {
            // The table is read without a filter, so places of every set are returned, with no
            // DataSource loaded.
            var query = new StringBuilder()
                .AppendLine("SELECT [PlaceConfigId],[PlaceSequenceId],")
                .AppendLine("[PlaceConfigDescription] Description,[PortNumber],[WiredWireless],[PlaceName],")
                .AppendLine("[PlaceCharacterId] PlaceCharacter,[IsEnabled],[UseForAutoLance],[IsQuikTapMode]")
                .AppendLine("FROM [PlaceConfig]");
            return transactionalExecuter.ExecuteSelect<PlaceConfig>(query.ToString(), null).ToArray();
        }
        
        /// <summary>
        /// Gets all current places.
        /// </summary>
        /// <returns>
        /// Returns an array of all current places.
        /// </returns>
        public static PlaceConfig[] SelectCurrent()
        {
            var placeConfigs = new List<PlaceConfig>();

            using (DataManager dataManager = new DataManager())
            {
                // This path finds the current places through the current parameter version and the
                // DataSource table, not through CurrentPlaceConfigurationId as PlaceChannelConfig
                // does.
                string query =
                    @"SELECT    pc.PlaceConfigId, pc.PlaceSequenceId, pc.PlaceConfigDescription Description, pc.PlaceName, 
                            pc.PlaceCharacterId PlaceCharacter, pc.IsEnabled, pc.UseForAutoLance, pc.IsQuikTapMode, pc.DataSource_ID DataSourceId
                FROM PlaceConfigSet s 
                INNER JOIN InstrumentParamNamedSetVerion v ON v.PlaceConfigSetId = s.PlaceConfigSetId
                INNER JOIN Config c ON v.VersionSetId = c.CurrentParamVersionId
                INNER JOIN DataSource ds ON s.PlaceConfigSetID = ds.PlaceConfigSet_ID
                INNER JOIN PlaceConfig pc ON pc.DataSource_ID = ds.DataSource_Id
                WHERE c.IsCurrentlyActive = 1";

                var _placeConfigs = dataManager.ExecuteSelect<PlaceConfig>(query, null /* parameterDictionary */);
                foreach (var placeConfig in _placeConfigs)
                {
                    // Each place gets one more query to load its DataSource, and the same
                    // DataManager is used before it is disposed.
                    placeConfig.DataSource = Cynerix.MultilabGlobal.Service.General.DataEntities.DataSource.SelectById(dataManager, placeConfig.DataSourceId);
                    placeConfigs.Add(placeConfig);
                }

                // Returning inside the using block still disposes the DataManager.
                return placeConfigs.ToArray();
            }
        }
    }
}
