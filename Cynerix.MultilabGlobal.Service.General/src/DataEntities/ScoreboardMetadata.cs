/*
 * Loads and saves which scoreboard metadata items are shown per place, each with an area id, using
 * the ScoreboardMetadata and ScoreboardMetadataSet tables. GetMetadata reads the set linked to one
 * parameter version and place, and GetActiveMetadata reads both places for the currently active
 * configuration. Both pass their rows through MergeMissingItems, so the caller gets one entry per
 * ScoreboardMetadataType value. Stored rows come back enabled, and types with no row are added
 * disabled. SaveMetadata writes a fresh set inside the caller's transaction and stores only
 * enabled items, so a disabled item is simply the absence of its row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.CustomCollections;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{

    /// <summary>
    /// A model of the ScoreboardMetadata object
    /// </summary>
    [Serializable]
    public class ScoreboardMetadata : DataEntityBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScoreboardMetadata"/> class.
        /// </summary>
        public ScoreboardMetadata()
        {
            // Default area for items with no database row, so merged disabled entries carry -1
            // rather than 0.
            this.AreaId = -1;
        }

        /// <summary>
        /// Gets or sets the ScoreboardMetadataSetId
        /// </summary>
        public int ScoreboardMetadataSetId { get; set; }

        private bool _enabled;
        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; OnPropertyChanged("Enabled"); }
        }

        private int _areaId;
        public int AreaId
        {
            get { return _areaId; }
            set { _areaId = value; OnPropertyChanged("AreaId"); }
        }

        private ScoreboardMetadataType _metadataItem;
        public ScoreboardMetadataType MetadataItem
        {
            get { return _metadataItem; }
            set { _metadataItem = value; OnPropertyChanged("MetadataItem"); }
        }

        public static List<ScoreboardMetadata> GetMetadata(int versionId, Places place)
        {
            StringBuilder sb = new StringBuilder();
            // Enabled is not a stored column: every row that exists counts as enabled, and the
            // constant 1 fills the property.
            sb.Append("SELECT  s.ScoreboardMetadataSetId, s.AreaId, s.MetadataItem, CAST(1 AS BIT) 'Enabled' ");
            sb.Append("FROM    ScoreboardMetadata AS s ");
            // Place1 joins on the Place1 set column; every other Places value falls through to the
            // Place2 column.
            if (place == Places.Place1)
                sb.Append("INNER JOIN InstrumentParamNamedSetVerion AS v ON v.Place1ScoreboardMetadataSetId = s.ScoreboardMetadataSetId ");
            else
                sb.Append("INNER JOIN InstrumentParamNamedSetVerion AS v ON v.Place2ScoreboardMetadataSetId = s.ScoreboardMetadataSetId ");
            sb.Append("WHERE   v.VersionSetId = @id                                                                                    ");
            sb.Append("ORDER BY s.MetadataItem ");

            ScoreboardMetadata[] dbResults;
            using (DataManager manager = new DataManager())
            {
                // The null-conditional leaves dbResults null when the select returns null, and
                // MergeMissingItems treats that as no stored items.
                dbResults = manager.ExecuteSelect<ScoreboardMetadata>(sb.ToString(), new SerializableDictionary<string, object>
                {
                    {"@id", versionId}
                })?.ToArray();
            }

            // Example: with enum values A, B and C and only B stored, the result is A (disabled,
            // area -1), B as read from the database, then C (disabled, area -1).
            return MergeMissingItems(dbResults).ToList();
        }

        /// <summary>
        /// Merges the missing items.
        /// </summary>
        /// <param name="dbResults">The db results.</param>
        /// <returns>a list of scoreboardMetadata</returns>
        private static ScoreboardMetadata[] MergeMissingItems(ScoreboardMetadata[] dbResults)
        {
            //Put all the items together in the list + show them disabled per default in the UI
            ScoreboardMetadata[] results = Enum.GetValues(typeof(ScoreboardMetadataType))
                .Cast<ScoreboardMetadataType>()
                .Select(e => new ScoreboardMetadata() { MetadataItem = e })
                .ToArray();

            //Nothing to merge
            if (dbResults == null)
                return results;

            //Merge all the existing values in the list
            for (int i = 0; i < results.Length; i++)
            {
                // Items are matched by MetadataItem alone. If several rows share a type, the first
                // one wins, and rows whose type is not a defined enum value never reach the
                // result.
                var dbResult = dbResults
                    .FirstOrDefault(r => r.MetadataItem == results[i].MetadataItem);

                // The database object replaces the default entirely, so its Enabled true, AreaId
                // and set id carry through.
                if (dbResult != null)//Only overwrite  if the the item already exists
                    results[i] = dbResult;
            }
       
            // Output order follows Enum.GetValues, which sorts by the enum's underlying values, so
            // the SQL ORDER BY does not decide it.
            return results.ToArray();
        }
        

        /// <summary>
        /// Saves the metadata. </summary>
        /// <param name="executer">The executer.</param>
        /// <param name="textResultConfigurations">The metadata items to save.</param>
        /// <returns>the scoreboard metadata setId</returns>
        [CLSCompliant(false)]
        public static int SaveMetadata(TransactionalExecuter executer, List<ScoreboardMetadata> textResultConfigurations)
        {
            int scoreboardMetadataSetId = -1;
            try
            {
                StringBuilder createCommand = new StringBuilder();
                createCommand.Append("INSERT INTO ScoreboardMetadataSet (CreateDt) ");
                createCommand.Append("VALUES (GetDate()) ");

                // A new set row is created on every call, even when no item is enabled. Its
                // identity is read right after the insert, so GetScopeIdentity returns this set's
                // id.
                executer.ExecuteSave(createCommand.ToString());
                scoreboardMetadataSetId = executer.GetScopeIdentity();

                StringBuilder sb = new StringBuilder();
                sb.Append("INSERT INTO ScoreboardMetadata (ScoreboardMetadataSetId, AreaId, MetadataItem) ");
                sb.Append("VALUES (@ScoreboardMetadataSetId,  @areaId, @MetadataItem)");

                // Disabled items are skipped rather than saved with a flag, because on load the
                // presence of a row is what marks an item enabled.
                foreach (var result in textResultConfigurations)
                {
                    //Filter only for enabled metadata items
                    if (result.Enabled)
                    {
                        // The new set id is written back onto the caller's objects, so the passed
                        // list is changed as a side effect.
                        result.ScoreboardMetadataSetId = scoreboardMetadataSetId;

                        executer.ExecuteSave(sb.ToString(),
                            new SerializableDictionary<string, object>
                            {
                                { "@ScoreboardMetadataSetId", result.ScoreboardMetadataSetId },
                                { "@areaId", result.AreaId },
                                { "@MetadataItem", result.MetadataItem }
                            });
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }

            // With no item enabled, the returned id names an empty set, which GetMetadata reads
            // back as all items disabled.
            return scoreboardMetadataSetId;
        }

        public static Dictionary<Places, ScoreboardMetadata[]> GetActiveMetadata()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SELECT  s.ScoreboardMetadataSetId, s.AreaId, s.MetadataItem, CAST(1 AS BIT) 'Enabled' ");
            sb.AppendLine("FROM    ScoreboardMetadata AS s ");
            // Same shape as GetMetadata, but the version is found through the Config row flagged
            // IsCurrentlyActive instead of an id argument. The two queries differ only in the
            // Place1 or Place2 set column.
            sb.AppendLine("INNER JOIN InstrumentParamNamedSetVerion AS v ON v.Place1ScoreboardMetadataSetId = s.ScoreboardMetadataSetId ");
            sb.AppendLine("INNER JOIN Config c ON v.VersionSetId = c.CurrentParamVersionId");
            sb.AppendLine("WHERE   c.IsCurrentlyActive = 1");
            sb.AppendLine("ORDER BY s.MetadataItem ");

            //Place 2
            StringBuilder sb2 = new StringBuilder();
            sb2.AppendLine("SELECT  s.ScoreboardMetadataSetId, s.AreaId, s.MetadataItem, CAST(1 AS BIT) 'Enabled' ");
            sb2.AppendLine("FROM    ScoreboardMetadata AS s ");
            sb2.AppendLine("INNER JOIN InstrumentParamNamedSetVerion AS v ON v.Place2ScoreboardMetadataSetId = s.ScoreboardMetadataSetId ");
            sb2.AppendLine("INNER JOIN Config c ON v.VersionSetId = c.CurrentParamVersionId");
            sb2.AppendLine("WHERE   c.IsCurrentlyActive = 1");
            sb2.AppendLine("ORDER BY s.MetadataItem ");

            using (DataManager manager = new DataManager())
            {
                ScoreboardMetadata[] dbResult;

                // Both queries run on one DataManager, and an empty parameter dictionary is passed
                // because the SQL has no placeholders.
                dbResult = manager.ExecuteSelect<ScoreboardMetadata>(sb.ToString(), new SerializableDictionary<string, object>())?.ToArray();

                ScoreboardMetadata[] dbResult2;

                dbResult2 = manager.ExecuteSelect<ScoreboardMetadata>(sb2.ToString(), new SerializableDictionary<string, object>())?.ToArray();

                // Both places are always present in the dictionary, each filled to one entry per
                // metadata type even when no rows are found.
                return new Dictionary<Places, ScoreboardMetadata[]>() {
                        { Places.Place1, MergeMissingItems(dbResult) },
                        { Places.Place2, MergeMissingItems(dbResult2) }
                    };
            }
        }
        
    }
}
