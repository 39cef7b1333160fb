/*
 * Loads units of measure together with their description in one language by joining the Unit table
 * to UnitDesc on UnitId and filtering on the language's numeric id. Each query aliases UnitId as
 * Id so the row maps onto the Id property of a Unit. Lookups either open and dispose their own
 * DataManager, run inside a caller's TransactionalExecuter, or reuse a caller's DataManager;
 * GetUnitById without a manager opens one and delegates to the overload that takes it.
 */
using System;
using System.Collections.Generic;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.MultiLanguage;
using Cynerix.iM2.Logging;
using System.Text;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    public class Unit:DataEntityBase
    {
        private int _id;
        private string _abbreviation;
        private string _description;

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }
        public string Abbreviation
        {
            get { return _abbreviation; }
            set { _abbreviation = value; }
        }
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// Opens a short-lived DataManager for one lookup; abbreviation and language are passed as
        /// parameters rather than spliced into the SQL, and a unit with no description in the
        /// requested language is not matched because of the inner join.
        /// </summary>
        public static Unit GetUnitByAbbreviation(string abbr, LanguageEnum language)
        {
            StringBuilder selectSql = new StringBuilder();
            selectSql.Append("SELECT u.UnitId Id, u.Abbreviation, d.Description ");
            selectSql.Append("FROM Unit u JOIN UnitDesc d ON u.UnitId = d.UnitId ");
            selectSql.Append("WHERE u.Abbreviation = @abbr ");
            selectSql.Append("AND d.LanguageId = @langId ");

            SerializableDictionary<string, object> paras = new SerializableDictionary<string, object>
            {
                {"@abbr", abbr},
                {"@langId", (int)language}
            };

            Unit result = null;

            using (DataManager dm = new DataManager())
            {
                result = dm.ExecuteSelectToObject<Unit>(selectSql.ToString(), paras, null);
            }

            return result;
        }

        /// <summary>
        /// Same query as the overload above, but run through the caller's executer so the read
        /// takes part in its transaction instead of opening a connection of its own.
        /// </summary>
        public static Unit GetUnitByAbbreviation(string abbr, LanguageEnum language, TransactionalExecuter executer)
        {
            StringBuilder selectSql = new StringBuilder();
            selectSql.Append("SELECT u.UnitId Id, u.Abbreviation, d.Description ");
            selectSql.Append("FROM Unit u JOIN UnitDesc d ON u.UnitId = d.UnitId ");
            selectSql.Append("WHERE u.Abbreviation = @abbr ");
            selectSql.Append("AND d.LanguageId = @langId ");

            SerializableDictionary<string, object> paras = new SerializableDictionary<string, object>
            {
                {"@abbr", abbr},
                {"@langId", (int)language}
            };
            return executer.ExecuteSelectToObject<Unit>(selectSql.ToString(), paras);

        }

        [CLSCompliant(false)]
        public static Unit GetUnitById(int unitId, LanguageEnum language)
        {
            Unit unit;

            // Creates and disposes the manager around the delegated call, so callers without a
            // connection get the same query and logging as the overload below.
            using (var dm = new DataManager())
                unit = GetUnitById(unitId, language, dm);
            
            return unit;
        }
        /// <summary>
        /// Uses the caller's manager and leaves disposing it to the caller, so several lookups can
        /// share one connection.
        /// </summary>
        [CLSCompliant(false)]
        public static Unit GetUnitById(int unitId, LanguageEnum language, DataManager dm)
        {
            StringBuilder selectSql = new StringBuilder();
            selectSql.Append("SELECT u.UnitId Id, u.Abbreviation, d.Description ");
            selectSql.Append("FROM Unit u JOIN UnitDesc d ON u.UnitId = d.UnitId ");
            selectSql.Append("WHERE u.unitId = @unitId ");
            selectSql.Append("AND d.LanguageId = @langId ");

            SerializableDictionary<string, object> paras = new SerializableDictionary<string, object>
            {
                {"@unitId", unitId},
                {"@langId", (int)language}
            };

            Unit result;

            // The query text, id and language are handed to an ExecutionLogger that wraps only the
            // select, under the DataEngine category.
            using (new ExecutionLogger(string.Format("GetUnitById Query = {0} unitId = {1} language = {2}", selectSql.ToString(), unitId, language), CategorySource.DataEngine))
            {
                result = dm.ExecuteSelectToObject<Unit>(selectSql.ToString(), paras, null);
            }
            return result;
        }

        /// <summary>
        /// Returns each unit that has a description in the given language; units lacking one are
        /// left out by the inner join.
        /// </summary>
        public static List<Unit> SelectAll(LanguageEnum language)
        {
            StringBuilder selectSql = new StringBuilder();
            selectSql.Append("SELECT u.UnitId Id, u.Abbreviation, d.Description ");
            selectSql.Append("FROM Unit u JOIN UnitDesc d ON u.UnitId = d.UnitId ");
            selectSql.Append("WHERE d.LanguageId = @langId ");

            SerializableDictionary<string, object> paras = new SerializableDictionary<string, object>
            {                
                {"@langId", (int)language}
            };

            List<Unit> result = null;

            using (DataManager dm = new DataManager())
            {
                result = dm.ExecuteSelect<Unit>(selectSql.ToString(), paras, null);
            }

            return result;
        }
    }
}
