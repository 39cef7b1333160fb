/*
 * Maps saved instrument settings versions onto SettingsVersion objects, each joined with its named
 * set, optional preset and active-config status, and reads, soft-removes and hard-deletes them.
 * Reads open a DataManager per call. Each write runs its SQL batch on a TransactionalExecuter that
 * is begun, committed or rolled back inside a using block. VersionHasMeasurements is the shared
 * check that the delete and flag methods call per id, on its own connection, before their
 * transaction starts. The delete methods give each id its own transaction and result entry, while
 * the flag methods send one batch for all ids and copy a single outcome to every key. Soft removal
 * sets MarkedForRemoval on the version row, which the two version queries then filter out and
 * GetFlaggedSettingsVersions lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cynerix.MultilabGlobal.Service.DataEngine;
using System.Data.SqlClient;
using System.Data;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.CustomCollections;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// Entity for one row of the version queries below. The static methods build SQL whose column
    /// names or aliases match the property names (Comment, PresetName, IsActive, VersionSetId), and
    /// the selected columns fill the properties. Name and Comment raise property-change
    /// notifications through the base class; the other properties are plain auto-properties.
    /// </summary>
    public class SettingsVersion : DataEntityBase
    {
        /// <summary>
        /// Backing field for Name; it changes only through the setter, which skips null and
        /// unchanged values.
        /// </summary>
        private string _name;
        /// <summary>
        /// Backing field for Comment; it may hold null because that setter only compares for
        /// equality.
        /// </summary>
        private string _comment;

        /// <summary>
        /// Identifies the named set that owns this version; filled from s.NamedSetId in the joined
        /// queries.
        /// </summary>
        public int NamedSetId {get;set;}
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // A null value is ignored, so Name keeps its previous value; this is unlike
                // Comment, which accepts null.
                if (_name != value && value != null)
                {
                    _name = value;
                    // Raised only after the field has changed, so assigning the same text again
                    // produces no notification.
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Primary key of the version row. The write methods take this value as their id, and
        /// GetCurrentVersionId fills it from the Config column through an alias.
        /// </summary>
        public int VersionSetId { get; set; }
        /// <summary>
        /// Taken unchanged from the version row; nothing in this class computes or checks it.
        /// </summary>
        public int VersionNumber { get; set; }
        /// <summary>
        /// Taken unchanged from the version row's CreateDt column; nothing here sets or changes it.
        /// </summary>
        public DateTime CreateDt { get; set; }
        /// <summary>
        /// Bound to the version row's Info column through the alias "Comment";
        /// UpdateSettingsVersionComment writes the same column in the database.
        /// </summary>
        public string Comment
        {
            get
            {
                return _comment;
            }
            set
            {
                // Both null and non-null values pass this check, so setting null over a text
                // raises a notification and setting null over null does not.
                if (_comment != value)
                {
                    _comment = value;
                    OnPropertyChanged("Comment");
                }
            }
        }
        /// <summary>
        /// Not a stored column: the version queries compute it with a CASE over the Config join,
        /// giving BIT 1 when the active config references this version and 0 otherwise.
        /// </summary>
        public bool IsActive { get; set; }
        /// <summary>
        /// Name of the SettingPreset row attached to the version, taken from a LEFT OUTER JOIN.
        /// </summary>
        public string PresetName { get; set; }
        /// <summary>
        /// Returns all versions not flagged for removal, newest VersionSetId first. IsActive is
        /// true where the currently active Config row points at the version. A missing preset
        /// leaves PresetName null.
        /// </summary>
        public static List<SettingsVersion> SelectAll()
        {
            // This empty list is replaced by the manager's result before it is returned.
            List<SettingsVersion> versions = new List<SettingsVersion>();

            StringBuilder query = new StringBuilder();

            // The CASE is cast to BIT so the computed column comes back as a boolean value for
            // IsActive instead of an integer.
            query.Append("SELECT  s.NamedSetId, s.Name, v.VersionSetId, v.VersionNumber, v.CreateDt, v.Info Comment, sp.Name as PresetName, CASE WHEN c.CurrentParamVersionId  IS NULL THEN CAST(0 AS BIT) ELSE CAST(1 AS BIT) END IsActive ");
            // The inner join drops any version whose NamedSetId has no matching named-set row.
            query.Append("FROM    InstrumentParamNamedSet AS s INNER JOIN ");
            query.Append("        InstrumentParamNamedSetVerion AS v ON s.NamedSetId = v.NamedSetId ");
            // The subquery keeps only the active Config row, so at most versions referenced by an
            // active config are marked active. A version without one gets IsActive 0 instead of
            // being dropped by the join.
            query.Append("        LEFT OUTER JOIN (SELECT CurrentParamVersionId FROM config c WHERE c.IsCurrentlyActive = 1) c ON c.CurrentParamVersionId = v.VersionSetId ");
            // A left join keeps versions without a preset. If a version has several SettingPreset
            // rows, it appears once per preset, each with a different PresetName.
            query.Append("        LEFT OUTER JOIN SettingPreset AS sp ON v.VersionSetId = sp.VersionSetId");
            // Only the version table is flagged by MarkSettingsVersionsForRemoval, so soft-removed
            // versions vanish from this list immediately.
            query.Append(" WHERE MarkedForRemoval = 0");
            // The descending order is relied on by GetCurrentVersionSet, which takes the last
            // match.
            query.Append(" ORDER BY VersionSetId DESC ");


            // The manager is disposed when the using block ends, including when the select throws.
            using (DataManager manager = new DataManager())
            {
                versions = manager.ExecuteSelect<SettingsVersion>(query.ToString());
            }
            return versions;


        }

        /// <summary>
        /// The list is sorted by VersionSetId descending, so if several versions were active
        /// FindLast would return the one with the lowest id. When none is active the result is
        /// null.
        /// </summary>
        public static SettingsVersion GetCurrentVersionSet()
        {
            return SelectAll().FindLast(v => v.IsActive == true);
        }

        /// <summary>
        /// This reads the active Config row directly, without the MarkedForRemoval filter applied
        /// in SelectAll.
        /// </summary>
        public static int GetCurrentVersionId()
        {
            // Reads the id from Config instead of going through SelectAll, so a soft-removed
            // version that is still configured as current is returned as well.
            StringBuilder query = new StringBuilder();

            // The alias puts CurrentParamVersionId into the VersionSetId property, so a
            // SettingsVersion object serves as the carrier for a single integer.
            query.Append("SELECT CurrentParamVersionId VersionSetId ");
            query.Append("FROM            Config AS c ");
            query.Append("WHERE        (IsCurrentlyActive = 1) ");
            SettingsVersion settingVersion;
            using (DataManager manager = new DataManager())
            {
                settingVersion = manager.ExecuteSelectToObject<SettingsVersion>(query.ToString());
            }
            // Only VersionSetId is filled by this query; the other properties keep their defaults.
            return settingVersion.VersionSetId;

        }

        /// <summary>
        /// The ids are written into the SQL text as integers, so no quoting is involved. An empty
        /// array produces "IN ( )", which SQL Server rejects.
        /// </summary>
        public static List<SettingsVersion> GetSettingsVersionByVersionId(int[] versionId)
        {
            // As in SelectAll, this initial list is overwritten by the result of the select.
            List<SettingsVersion> versions = new List<SettingsVersion>();

            StringBuilder query = new StringBuilder();

            // Same select and joins as SelectAll, but without ORDER BY, so the database sets the
            // row order, and duplicated preset rows are possible here too.
            query.Append("SELECT  s.NamedSetId, s.Name, v.VersionSetId, v.VersionNumber, v.CreateDt, v.Info Comment, sp.Name as PresetName, CASE WHEN c.CurrentParamVersionId  IS NULL THEN CAST(0 AS BIT) ELSE CAST(1 AS BIT) END IsActive ");
            query.Append("FROM    InstrumentParamNamedSet AS s INNER JOIN ");
            query.Append("        InstrumentParamNamedSetVerion AS v ON s.NamedSetId = v.NamedSetId ");
            query.Append("        LEFT OUTER JOIN (SELECT CurrentParamVersionId FROM config c WHERE c.IsCurrentlyActive = 1) c ON c.CurrentParamVersionId = v.VersionSetId ");
            query.Append("        LEFT OUTER JOIN SettingPreset AS sp ON v.VersionSetId = sp.VersionSetId");
            query.Append(" WHERE MarkedForRemoval = 0");
            query.Append(" AND v.VersionSetId IN ( ");
            // Trace for {3, 7, 9}: 3 and 7 each get a trailing comma, 9 does not, giving "IN (
            // 3,7,9) ".
            foreach (int id in versionId)
            {
                query.Append(id.ToString());
                // A comma is added unless this value is the last element. IndexOf finds the first
                // occurrence, so a duplicate of the last id also skips its comma and merges two
                // numbers.
                if(versionId.ToList().IndexOf(id) != versionId.Length -1)
                {
                    query.Append(",");
                }
            
            }
            // Closes the list that the loop above filled.
            query.Append(") ");

            using (DataManager manager = new DataManager())
            {
                versions = manager.ExecuteSelect<SettingsVersion>(query.ToString());
            }
            return versions;


        }

        /// <summary>
        /// Both place sets of the version are checked. Only measurements not flagged for removal
        /// count.
        /// </summary>
        public static bool VersionHasMeasurements(int versionId)
        {
            // Stays false unless the query below reports 1.
            bool hasMeasurements = false;
            StringBuilder query = new StringBuilder();

            // One parameter, @setId, is bound once and used in both subqueries. The UNION gathers
            // the ids of both place sets, and EXISTS stops at the first live measurement found.
            // The outer CASE always yields exactly one row with a single 0 or 1 value.
            query.Append(@"
                            SELECT CASE WHEN EXISTS
                            (
                            SELECT 1
                            FROM measurement m
                            WHERE m.usedparamsetid IN
                                (
                                select Place1UsedSet
                                from InstrumentParamNamedSetVerion
                                WHERE versionsetid = @setId
                                UNION
                                select Place2UsedSet
                                from InstrumentParamNamedSetVerion
                                WHERE versionsetid = @setId
                                ) 
                            AND MarkedForRemoval = 0
                            )
                            THEN 1 ELSE 0 END HasMeasurements
                            ");

            using (DataManager manager = new DataManager())
            {
                // Reading Rows[0][0] is valid because the CASE query always returns one row. The
                // value is compared as text, so only the string "1" counts as true.
                if (manager.ExecuteSelect(query.ToString(), new SerializableDictionary<string, object>
                            { 
                                {"@setId", versionId}
                            }).Rows[0][0].ToString() == "1")
                {
                    hasMeasurements = true;
                }
            }


            return hasMeasurements;
        }

        /// <summary>
        /// Deletes the measurements of each version in its own transaction, so one failing version
        /// does not undo the others. A version with no live measurements is reported true without
        /// touching the database.
        /// </summary>
        public static SerializableDictionary<int, bool> DeleteMeasurements(List<int> versionsId)
        {
            // Maps each requested version id to whether its measurements are gone; the caller
            // reads one entry per id.
            SerializableDictionary<int, bool> isDeleted = new SerializableDictionary<int, bool>();

            // Each id is handled separately. A failure on one id only writes false for that id and
            // then moves on to the next.
            foreach(int id in versionsId)
            {
                // Only measurements with MarkedForRemoval = 0 count here, so a version whose
                // measurements are all flagged is skipped. Its flagged rows are then not deleted.
                if(VersionHasMeasurements(id) == false)
                {
                    // Add throws on a duplicate key, so a repeated id in versionsId throws out of
                    // the method instead of being reported.
                    isDeleted.Add(id, true);
                    continue;
                }

                // A new batch is built per id; the id itself goes in as the @setId parameter, not
                // as text.
                StringBuilder query = new StringBuilder();


                // The version row is copied into #version first, and the measurement delete reads
                // its place set ids from that copy. The version row itself is left in place here;
                // only the measurements go.
                query.Append(@"
                        CREATE TABLE #version
                        (
	                        [VersionSetId] [int] NOT NULL,
	                        [Place1UsedSet] [int] NOT NULL,
	                        [Place2UsedSet] [int] NOT NULL,
                        );

                        INSERT INTO #version
                        SELECT [VersionSetId], [Place1UsedSet], [Place2UsedSet]
                        FROM InstrumentParamNamedSetVerion WHERE VersionSetId = @setid;

                        DELETE
                        FROM measurement 
                        WHERE usedparamsetid IN
                        (
                        select Place1UsedSet
                        from #version
                        WHERE versionsetid = @setId
                        UNION
                        select Place2UsedSet
                        from #version
                        WHERE versionsetid = @setId
                        )

                        DROP TABLE #version;
                        ");

                // Each id gets its own executer, so each transaction is committed or rolled back
                // independently.
                using (TransactionalExecuter executer = new TransactionalExecuter(System.Data.IsolationLevel.ReadCommitted))
                {
                    try
                    {
                        executer.BeginTransaction();
                        // The third argument is the OperationDeleteSettings span in seconds minus
                        // ten. A 120-second span, for example, gives 110.
                        executer.ExecuteNonQuery(query.ToString(), new SerializableDictionary<string, object>
                            { 
                                {"@setId", id}
                            },(int)(WcfConstants.OperationDeleteSettings.TotalSeconds-10));

                        executer.Commit();
                        // Added only after Commit returns, so a true entry means the delete was
                        // committed.
                        isDeleted.Add(id, true);
                    }
                    catch
                    {
                        // Any exception from begin, execute or commit ends up here, and the id is
                        // reported false.
                        executer.Rollback();
                        isDeleted.Add(id, false);
                    }
                }
            }
            return isDeleted;

        }

        /// <summary>
        /// Flags measurements for all given versions in one transaction, so the result is all true
        /// or all false. Every id is preset to true, and all are switched to false after a
        /// rollback.
        /// </summary>
        public static SerializableDictionary<int, bool> MarkMeasurementsForRemoval(List<int> versionsId)
        {
            // The result holds exactly the requested ids as keys, so the caller can look up every
            // id it passed in.
            SerializableDictionary<int, bool> isFlagged = new SerializableDictionary<int, bool>();
            foreach (int id in versionsId)
            {
                // A repeated id throws here, before any SQL has been run.
                isFlagged.Add(id, true);
            }

            StringBuilder query = new StringBuilder();

            // The ids are joined straight into the SQL text. An empty list yields "in ()", which
            // SQL Server rejects, so every entry becomes false; since the list is empty the result
            // is empty too.
            string ids = string.Join(",", versionsId);
            // Only measurements are flagged here; the version rows keep MarkedForRemoval = 0.
            // Trace for ids {4, 5}: both subqueries read "versionsetid in (4,5)", and the UNION
            // merges the place sets of both versions.
            query.Append("Update Measurement SET MarkedForRemoval = 1 WHERE usedparamsetid in (select Place1UsedSet from InstrumentParamNamedSetVerion WHERE versionsetid in (" + ids + ") UNION select Place2UsedSet from InstrumentParamNamedSetVerion WHERE versionsetid in(" + ids+ "))");

            // All ids share this one transaction, which is why a single failure flips every entry
            // to false.
            using (TransactionalExecuter executer = new TransactionalExecuter(System.Data.IsolationLevel.ReadCommitted))
            {
                try
                {
                    executer.BeginTransaction();
                    // An empty parameter dictionary is passed because the ids are already part of
                    // the SQL text.
                    executer.ExecuteNonQuery(query.ToString(), 
                        new SerializableDictionary<string, object>(), 
                        (int)WcfConstants.OperationDeleteSettings.TotalSeconds - 10);

                    // When Commit succeeds, the entries keep the true value they were given in the
                    // loop above.
                    executer.Commit();
                }
                catch
                {
                    executer.Rollback();
                    // Keys are copied with ToList because assigning through the indexer while
                    // enumerating Keys would invalidate the enumerator.
                    foreach (int key in isFlagged.Keys.ToList())
                    {
                        isFlagged[key] = false;
                    }
                }
            }
            return isFlagged;
        }

        /// <summary>
        /// Fully deletes each version with all dependent records, one transaction per version.
        /// Without deleteMeasurementClearance, a version that still has live measurements is
        /// reported false and left untouched.
        /// </summary>
        public static SerializableDictionary<int, bool> DeleteSettingsVersions(List<int> versionsId, bool deleteMeasurementClearance)
        {
            // Holds one entry per processed id: true after a committed delete, false when skipped
            // or rolled back.
            SerializableDictionary<int, bool> isDeleted = new SerializableDictionary<int, bool>();
            foreach (int id in versionsId)
            {
                // When clearance is given, the && short-circuits and VersionHasMeasurements is not
                // queried at all.
                if (deleteMeasurementClearance == false && VersionHasMeasurements(id))
                {
                    isDeleted.Add(id, false);
                    continue;
                }

                // The batch copies the version row into #version before deleting it, so later
                // statements can still read its set ids after the row is gone. #formulaids does
                // the same for formula ids before ApplicationFormula rows are removed. An id with
                // no version row leaves #version empty, every delete matches nothing, the commit
                // succeeds, and the id is reported true.
                StringBuilder query = new StringBuilder();

                // The statement deletes children before parents throughout: measurements, config,
                // and the version row, then values and in-use rows for both places, presets, every
                // per-communication setting table, telegrams, registers, communication, basic
                // setup, place config chain, power management, formulas and evaluation links.
                // Moving a parent delete ahead of its children can fail on a foreign key and roll
                // back the whole version.
                query.Append(@"
                        CREATE TABLE #version
                        (
	                        [VersionSetId] [int] NOT NULL,
	                        [NamedSetId] [int] NOT NULL,
	                        [VersionNumber] [int] NOT NULL,
	                        [CreateDt] [datetime] NOT NULL,
	                        [Info] [nvarchar](200) NOT NULL,
	                        [Place1UsedSet] [int] NOT NULL,
	                        [Place2UsedSet] [int] NOT NULL,
	                        [CommunicationSetId] [int] NOT NULL,
	                        [BasicSetupId] [int] NOT NULL,
	                        [PlaceConfigSetId] [int] NOT NULL,
	                        [PowerManagementId] [int] NOT NULL,
	                        [CurrentFormulaSetId] [int] NOT NULL,
	                        [CurrentTelegramSetId] [int] NOT NULL,
	                        [Place1AppEvalLinkSetId] [int] NOT NULL,
	                        [Place2AppEvalLinkSetId] [int] NOT NULL,
                            [Place1AppEvalLinkScoreboardSetId] [int] NOT NULL,
                            [Place2AppEvalLinkScoreboardSetId] [int] NOT NULL,
                            [CurrentRegisterSetId] [int] not null
                        );

                        INSERT INTO #version
                        SELECT [VersionSetId], [NamedSetId], [VersionNumber], [CreateDt], [Info], [Place1UsedSet], [Place2UsedSet], [CommunicationSetId], [BasicSetupId], [PlaceConfigSetId], [PowerManagementId], [CurrentFormulaSetId], [CurrentTelegramSetId], [Place1AppEvalLinkSetId], [Place2AppEvalLinkSetId], [Place1AppEvalLinkScoreboardSetId], [Place2AppEvalLinkScoreboardSetId], [CurrentRegisterSetId]
                        FROM InstrumentParamNamedSetVerion WHERE VersionSetId = @setid;


                        DELETE
                        FROM measurement 
                        WHERE usedparamsetid IN
                        (
                        select Place1UsedSet
                        from #version
                        WHERE versionsetid = @setId
                        UNION
                        select Place2UsedSet
                        from #version
                        WHERE versionsetid = @setId
                        )


                        DELETE FROM Config 
                        WHERE CurrentParamVersionId = @setid;

                        DELETE FROM InstrumentParamNamedSetVerion WHERE VersionSetId = @setId

                        DELETE FROM InstrumentParamUsedValue 
                        WHERE ParamSetId = (SELECT v.Place1UsedSet FROM #version v WHERE v.VersionSetId = @setid)

                        DELETE FROM InstrumentParamUsedValue 
                        WHERE ParamSetId = (SELECT v.Place2UsedSet FROM #version v WHERE v.VersionSetId = @setid)


                        DELETE FROM InstrumentParamSetInUse
                        WHERE ParamSetId  = (SELECT v.Place1UsedSet FROM #version v WHERE v.VersionSetId = @setid)

                        DELETE FROM InstrumentParamSetInUse
                        WHERE ParamSetId  = (SELECT v.Place2UsedSet FROM #version v WHERE v.VersionSetId = @setid)

                        DELETE FROM SettingPreset 
                        WHERE VersionSetId = @setid                                              

                        DELETE
                        FROM SerialSetting
                        WHERE CommunicationId
                        IN(
                        SELECT CommunicationId
                        FROM Communication 
                        WHERE CommunicationSetId = (SELECT v.CommunicationSetId FROM #version v WHERE v.VersionSetId = @setid)
                        )

                        DELETE
                        FROM ProfibusSetting
                        WHERE CommunicationId
                        IN(
                        SELECT CommunicationId
                        FROM Communication 
                        WHERE CommunicationSetId = (SELECT v.CommunicationSetId FROM #version v WHERE v.VersionSetId = @setid)
                        )

                        DELETE
                        FROM EthernetSetting
                        WHERE CommunicationId
                        IN(
                        SELECT CommunicationId
                        FROM Communication 
                        WHERE CommunicationSetId = (SELECT v.CommunicationSetId FROM #version v WHERE v.VersionSetId = @setid)
                        )

                        DELETE
                        FROM EthernetIpSetting
                        WHERE CommunicationId
                        IN(
                        SELECT CommunicationId
                        FROM Communication 
                        WHERE CommunicationSetId = (SELECT v.CommunicationSetId FROM #version v WHERE v.VersionSetId = @setid)
                        )

                        DELETE
                        FROM ModbusTCPSetting
                        WHERE CommunicationId
                        IN(
                        SELECT CommunicationId
                        FROM Communication 
                        WHERE CommunicationSetId = (SELECT v.CommunicationSetId FROM #version v WHERE v.VersionSetId = @setid)
                        )

                        DELETE
                        FROM ModbusRtuSetting
                        WHERE CommunicationId
                        IN(
                        SELECT CommunicationId
                        FROM Communication 
                        WHERE CommunicationSetId = (SELECT v.CommunicationSetId FROM #version v WHERE v.VersionSetId = @setid)
                        )

                        DELETE
                        FROM MilliAmpOutputMapping
                        WHERE CommunicationId
                        IN(
                        SELECT CommunicationId
                        FROM Communication 
                        WHERE CommunicationSetId = (SELECT v.CommunicationSetId FROM #version v WHERE v.VersionSetId = @setid)
                        )

                        DELETE
                        FROM MilliAmpInputConfiguration
                        WHERE CommunicationId
                        IN(
                        SELECT CommunicationId
                        FROM Communication 
                        WHERE CommunicationSetId = (SELECT v.CommunicationSetId FROM #version v WHERE v.VersionSetId = @setid)
                        )

                        DELETE
                        FROM DigitalInSetting
                        WHERE CommunicationId
                        IN(
                        SELECT CommunicationId
                        FROM Communication 
                        WHERE CommunicationSetId = (SELECT v.CommunicationSetId FROM #version v WHERE v.VersionSetId = @setid)
                        )


                        DELETE
                        FROM MilliAmpOutputConfiguration
                        WHERE CommunicationId
                        IN(
                        SELECT CommunicationId
                        FROM Communication 
                        WHERE CommunicationSetId = (SELECT v.CommunicationSetId FROM #version v WHERE v.VersionSetId = @setid)
                        )

                        DELETE
                        FROM BcdOutputMapping
                        WHERE CommunicationId
                        IN(
                        SELECT CommunicationId
                        FROM Communication 
                        WHERE CommunicationSetId = (SELECT v.CommunicationSetId FROM #version v WHERE v.VersionSetId = @setid)
                        )

                        DELETE
                        FROM BcdOutputConfiguration
                        WHERE CommunicationId
                        IN(
                        SELECT CommunicationId
                        FROM Communication 
                        WHERE CommunicationSetId = (SELECT v.CommunicationSetId FROM #version v WHERE v.VersionSetId = @setid)
                        )



                        DELETE
                        FROM CommunicationApplicationTelegram
                        WHERE CommunicationId
                        IN(
                        SELECT CommunicationId
                        FROM Communication 
                        WHERE CommunicationSetId = (SELECT v.CommunicationSetId FROM #version v WHERE v.VersionSetId = @setid)
                        )

                        DELETE from Telegram WHERE TelegramSetId =  (SELECT v.CurrentTelegramSetId FROM #version v WHERE v.VersionSetId = @setid)
                        DELETE FROM TelegramSet WHERE TelegramSetId =  (SELECT v.CurrentTelegramSetId FROM #version v WHERE v.VersionSetId = @setid)

                        DELETE FROM CommunicationRegister
                        WHERE RegisterId IN
                        (
                        select r.RegisterId from Register r 
                        WHERE RegisterSetId = (SELECT v.CurrentRegisterSetId FROM #version v WHERE v.VersionSetId = @setid)
                        )                        

                        DELETE FROM LanceInputSettings
                        WHERE CommunicationId
                        IN(
                        SELECT CommunicationId
                        FROM Communication 
                        WHERE CommunicationSetId = (SELECT v.CommunicationSetId FROM #version v WHERE v.VersionSetId = @setid)
                        )

                        DELETE from Register WHERE RegisterSetId = (SELECT v.CurrentRegisterSetId FROM #version v WHERE v.VersionSetId = @setid)
                        DELETE FROM RegisterSet WHERE RegisterSetId = (SELECT v.CurrentRegisterSetId FROM #version v WHERE v.VersionSetId = @setid)

                        DELETE
                        FROM Communication 
                        WHERE CommunicationSetId = (SELECT v.CommunicationSetId FROM #version v WHERE v.VersionSetId = @setid)

                        DELETE
                        FROM BasicSetup
                        WHERE BasicSetupId = (SELECT v.BasicSetupId FROM #version v WHERE v.VersionSetId = @setid)

                        DELETE
                        FROM PlcDataConfig 
                        WHERE PlaceConfigId  IN (
                                SELECT pc.PlaceConfigId
                                FROM #version v 
                                INNER JOIN DataSource ds ON ds.PlaceConfigSet_Id = v.PlaceConfigSetId
                                INNER JOIN PlaceConfig pc ON pc.DataSource_Id = ds.DataSource_Id
                                WHERE v.VersionSetId = @setid)
                        DELETE
                        FROM DriverDataConfig 
                        WHERE PlaceConfigId  IN (
                                SELECT pc.PlaceConfigId
                                FROM #version v 
                                INNER JOIN DataSource ds ON ds.PlaceConfigSet_Id = v.PlaceConfigSetId
                                INNER JOIN PlaceConfig pc ON pc.DataSource_Id = ds.DataSource_Id
                                WHERE v.VersionSetId = @setid)

                    
                        DELETE
                        FROM PlaceConfig 
                        WHERE DataSource_ID  IN (
                                SELECT ds.DataSource_ID
                                FROM #version v 
                                INNER JOIN DataSource ds ON ds.PlaceConfigSet_Id = v.PlaceConfigSetId
                                WHERE v.VersionSetId = @setid)

                        DELETE FROM DataSource WHERE PlaceConfigSet_Id IN (
                            SELECT v.PlaceConfigSetId FROM #version v WHERE v.VersionSetId = @setid
                        )

                        DELETE
                        FROM PlaceConfigSet 
                        WHERE PlaceConfigSetId = (SELECT v.PlaceConfigSetId FROM #version v WHERE v.VersionSetId = @setid)

                        DELETE
                        FROM WirelessModulePowerManagement
                        WHERE PowerManagementId = (SELECT v.PowerManagementId FROM #version v WHERE v.VersionSetId = @setid)

                        CREATE TABLE #formulaids
                        (id int not null);

                        INSERT INTO #formulaids
                        SELECT FormulaId
                        FROM ApplicationFormula
                        WHERE FormulaSetId = (SELECT v.CurrentFormulaSetId FROM #version v WHERE v.VersionSetId = @setid);

                        DELETE
                        FROM ApplicationFormula
                        WHERE FormulaSetId = (SELECT v.CurrentFormulaSetId FROM #version v WHERE v.VersionSetId = @setid)

                        DELETE
                        FROM Formula
                        WHERE FormulaId IN
                        (
                        SELECT id FROM #formulaids
                        )

                        DELETE
                        FROM ApplicationFormulaSet 
                        WHERE SetId = (SELECT v.CurrentFormulaSetId FROM #version v WHERE v.VersionSetId = @setid)

                        DROP TABLE #formulaids;


                        DELETE
                        FROM ApplicationEvaluationLink 
                        WHERE ApplicationEvaluationLinkSetId  IN
                        (
                        (SELECT v.Place1AppEvalLinkSetId FROM #version v WHERE v.VersionSetId = @setid)
                        UNION
                        (SELECT v.Place2AppEvalLinkSetId FROM #version v WHERE v.VersionSetId = @setid)
                        )


                        DELETE
                        FROM ApplicationEvaluationLinkSet 
                        WHERE ApplicationEvaluationLinkSetId IN
                        (
                        (SELECT v.Place1AppEvalLinkSetId FROM #version v WHERE v.VersionSetId = @setid)
                        UNION
                        (SELECT v.Place2AppEvalLinkSetId FROM #version v WHERE v.VersionSetId = @setid)
                        )   

                        DELETE
                        FROM ApplicationEvaluationLinkScoreboard 
                        WHERE ApplicationEvaluationLinkScoreboardSetId  IN
                        (
                        (SELECT v.Place1AppEvalLinkScoreboardSetId FROM #version v WHERE v.VersionSetId = @setid)
                        UNION
                        (SELECT v.Place2AppEvalLinkScoreboardSetId FROM #version v WHERE v.VersionSetId = @setid)
                        )


                        DELETE
                        FROM ApplicationEvaluationLinkScoreboardSet 
                        WHERE ApplicationEvaluationLinkScoreboardSetId IN
                        (
                        (SELECT v.Place1AppEvalLinkScoreboardSetId FROM #version v WHERE v.VersionSetId = @setid)
                        UNION
                        (SELECT v.Place2AppEvalLinkScoreboardSetId FROM #version v WHERE v.VersionSetId = @setid)
                        )   

                        DROP TABLE #version;
                        ");

                // One executer per version, so each version is committed or rolled back as a whole
                // and separately from the others.
                using (TransactionalExecuter executer = new TransactionalExecuter(System.Data.IsolationLevel.ReadCommitted))
                {
                    try
                    {
                        executer.BeginTransaction();
                        // The same timeout formula as in DeleteMeasurements applies to this larger
                        // batch.
                        executer.ExecuteNonQuery(query.ToString(), new SerializableDictionary<string, object>
                            { 
                                {"@setId", id}
                            },(int)(WcfConstants.OperationDeleteSettings.TotalSeconds-10));

                        executer.Commit();
                        // Recorded only after a successful commit, so true means every statement
                        // in the batch ran.
                        isDeleted.Add(id, true);
                    }
                    catch
                    {
                        executer.Rollback();
                        // A failure in any statement rolls back the whole version, including the
                        // measurement and config deletes that ran before it.
                        isDeleted.Add(id, false);
                    }
                }
            }
            return isDeleted;
        }

        /// <summary>
        /// Flags versions in one batch. Versions still holding live measurements are reported false
        /// unless clearance is given. The rest are flagged together with their measurements, and
        /// their presets are deleted.
        /// </summary>
        public static SerializableDictionary<int, bool> MarkSettingsVersionsForRemoval(List<int> versionsId, bool deleteMeasurementClearance)
        {
            // Filled in two passes: first per-id eligibility in the loop below, then a single
            // batch outcome that may overwrite it.
            SerializableDictionary<int, bool> isFlagged = new SerializableDictionary<int, bool>();

            foreach (int id in versionsId)
            {
                // This check runs for each id before the transaction, on a separate connection,
                // one query per id.
                if (deleteMeasurementClearance == false && VersionHasMeasurements(id))
                {
                    isFlagged.Add(id, false);
                    continue;
                }
                // Marked true for now; the value is final only if the batch below commits.
                isFlagged.Add(id, true);

            }

            // Builds three statements that run in order within one transaction.
            StringBuilder query = new StringBuilder();

            // markedIds is evaluated only when joined, so it reflects the final state of
            // isFlagged. If no version qualifies, "in ()" is invalid SQL, the batch rolls back,
            // and every entry is set to false.
            var markedIds = isFlagged.Where(x => x.Value == true).Select(i => i.Key);
            // Trace for {3:true, 5:false, 8:true}: ids becomes "3,8", so version 5 is neither
            // flagged nor stripped of its preset.
            string ids = string.Join(",", markedIds);
            // The version rows are flagged first. The measurement update next still finds these
            // versions, because its subqueries filter only by versionsetid.
            query.AppendLine("Update InstrumentParamNamedSetVerion SET MarkedForRemoval = 1 WHERE VersionSetId in (" + ids + ")");
            query.AppendLine("Update Measurement SET MarkedForRemoval = 1 WHERE usedparamsetid in (select Place1UsedSet from InstrumentParamNamedSetVerion WHERE versionsetid in (" + ids + ") UNION select Place2UsedSet from InstrumentParamNamedSetVerion WHERE versionsetid in(" + ids + "))");
            // The presets of flagged versions are deleted outright rather than flagged.
            query.AppendLine("DELETE FROM SettingPreset WHERE VersionSetId IN (" + ids + ")");


            // All eligible versions share this transaction, so they are flagged together or not at
            // all.
            using (TransactionalExecuter executer = new TransactionalExecuter(System.Data.IsolationLevel.ReadCommitted))
            {
                try
                {
                    executer.BeginTransaction();
                    executer.ExecuteNonQuery(query.ToString(),
                        new SerializableDictionary<string, object>(),
                        (int)(WcfConstants.OperationDeleteSettings.TotalSeconds - 10));

                    // On success, every true entry was written by this batch and every false entry
                    // was skipped earlier.
                    executer.Commit();

                }
                catch
                {
                    executer.Rollback();

                    // On rollback, versions already reported false for having measurements stay
                    // false. The ones that were true are downgraded as well.
                    foreach (int key in isFlagged.Keys.ToList())
                    {
                        isFlagged[key] = false;
                    }
                }
            }
            return isFlagged;

        }

        /// <summary>
        /// Any failure is rolled back and swallowed, so callers get no signal that the comment was
        /// not saved.
        /// </summary>
        public static void UpdateSettingsVersionComment(string newComment, int versionId)
        {
            // The comment and id are sent as parameters, not spliced into the SQL text.
            SerializableDictionary<string, object> parameterList = new SerializableDictionary<string, object>
            { 
                {"@newComment", newComment},
                {"@versionId", versionId}
            };
            StringBuilder query = new StringBuilder();

            // An id that matches no row updates nothing and raises no error, so it is
            // indistinguishable from success.
            query.Append(@"UPDATE InstrumentParamNamedSetVerion
                            SET Info=@newComment
                            WHERE VersionSetId=@versionId
                          ");

            using (TransactionalExecuter executer = new TransactionalExecuter(IsolationLevel.ReadCommitted))
            {
                try
                {
                    executer.BeginTransaction();
                    // Uses a fixed 30-second timeout, unlike the delete and flag methods, which
                    // derive theirs from OperationDeleteSettings.
                    executer.ExecuteNonQuery(query.ToString(), parameterList, 30);
                    executer.Commit();
                }
                catch
                {
                    // The exception is not rethrown and not logged here.
                    executer.Rollback();
                }
            }
        }

        /// <summary>
        /// Returns the ids of versions flagged for removal, in whatever order the database returns
        /// them.
        /// </summary>
        public static List<int> GetFlaggedSettingsVersions()
        {
            // Assigned inside the using block from the mapped rows.
            List<int> versionId;

            StringBuilder query = new StringBuilder();
            // Only VersionSetId is selected, so the temporary SettingsVersion objects have no
            // other properties filled.
            query.Append("SELECT VersionSetId FROM InstrumentParamNamedSetVerion WHERE MarkedForRemoval = 1");
            using (DataManager manager = new DataManager())
            {
                 // Only the ids are kept from the mapped objects and copied into a new list.
                 versionId= (manager.ExecuteSelect<SettingsVersion>(query.ToString()).Select(x => x.VersionSetId)).ToList();
            }
            return versionId;
        }

    }
}
