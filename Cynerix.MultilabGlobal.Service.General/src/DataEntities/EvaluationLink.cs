/*
 * Stores and loads evaluation links, each tying an application type and an evaluation type to a
 * display position and a decimal count, grouped under a numbered link set. SaveEvaluationLinkSet
 * creates a new set header inside the caller's transaction, then writes one row per link under the
 * new set id and returns that id. GetEvaluationLinks and GetEvaluationLink read rows back through
 * the version table, using either the Place1 or the Place2 set column. The instance Save always
 * throws, so links are written only through the static set save.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Windows.Documents;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    public class EvaluationLink : DataEntityBase, ICloneable
    {
        #region Public Properties

        public int ApplicationEvaluationLinkSetId { get; set; }
        public int ApplicationTypeId { get; set; }
        public int EvaluationTypeId { get; set; }
        public int DisplaySequenceId { get; set; }

        /// <summary>
        /// Backing field, so the setter can compare the old and new value before raising a change.
        /// </summary>
        int _numberOfDecimals;
        // Only values from 0 to 5 are allowed!!
        [IsInRange(0, 5)]
        public int NumberOfDecimals
        {
            get { return _numberOfDecimals; }
            set {
                // Raises NumberOfDecimals only on a real change: setting 2 when the value is
                // already 2 does nothing.
                if (_numberOfDecimals != value)
                {
                    _numberOfDecimals = value;
                    OnPropertyChanged("NumberOfDecimals");
                }
            }
        }

        #endregion Public Properties

        [CLSCompliant(false)]
        public static int SaveEvaluationLinkSet(TransactionalExecuter executer, List<EvaluationLink> EvaluationLinkSet)
        {
            int SetId = -1;


            try
            {
                //Create the ApplicationEvaluationLinkSet-Record

                StringBuilder command = new StringBuilder();
                command.Append("INSERT INTO ApplicationEvaluationLinkSet (CreateDt) ");
                command.Append("VALUES (GetDate()) ");

                // The header insert must run before GetScopeIdentity, so the identity read belongs
                // to this new header row.
                executer.ExecuteSave(command.ToString(), null);

                // This identity becomes the foreign key for every link row written below.
                SetId = executer.GetScopeIdentity();

                //Insert ApplitcationEvaluationLink Entries

                StringBuilder insertEvaluationLinkCommand = new StringBuilder();

                insertEvaluationLinkCommand.Append("INSERT INTO ApplicationEvaluationLink (ApplicationEvaluationLinkSetId, ApplicationTypeId, EvaluationTypeId, DisplaySequenceId,NumberOfDecimals) ");
                insertEvaluationLinkCommand.Append("VALUES (@applicationEvaluationLinkSetId,  @applicationTypeId, @evaluationTypeId, @displaySequenceId, @numberOfDecimals )");

                EvaluationLinkSet.ForEach(e =>
                {
                    // Every link in the caller's list is stamped with the new set id, including
                    // any link skipped by the next check.
                    e.ApplicationEvaluationLinkSetId = SetId;

                    // Links with EvaluationTypeId -1 get no row: for three links where one has -1,
                    // only two rows are inserted, but all three carry the set id.
                    if (e.EvaluationTypeId != -1)
                        executer.ExecuteSave(insertEvaluationLinkCommand.ToString(), new SerializableDictionary<string, object>
                    {
                        {"@applicationEvaluationLinkSetId", e.ApplicationEvaluationLinkSetId},
                        {"@applicationTypeId", e.ApplicationTypeId},
                        {"@evaluationTypeId", e.EvaluationTypeId},
                        {"@displaySequenceId", e.DisplaySequenceId},
                        {"@numberOfDecimals", e.NumberOfDecimals}
                    });
                });

            }
            catch (System.Exception exception)
            {

                // Any failure goes back to the caller, which owns the transaction passed in as
                // executer.
                throw exception;
            }

            // Returns the identity of the new set header.
            return SetId;

        }

        /// <summary>
        /// Gets the list of EvaluationLinks for the given version set id.
        /// </summary>
        /// <param name="versionId">The version set id</param>
        public static List<EvaluationLink> GetEvaluationLinks(int versionId, Place.Places place)
        {

            List<EvaluationLink> list = new List<EvaluationLink>();

            StringBuilder command = new StringBuilder();
            command.Append("SELECT  ael.ApplicationEvaluationLinkSetId, ael.ApplicationTypeId, ael.EvaluationTypeId, ael.DisplaySequenceId, ael.NumberOfDecimals  ");
            command.Append("FROM    ApplicationEvaluationLink AS ael INNER JOIN                                                             ");

            // Places.Place1 joins on the Place1 set column; every other value joins on the Place2
            // column.
            if (place == Places.Place1)
                command.Append("        InstrumentParamNamedSetVerion AS v ON v.Place1AppEvalLinkSetId = ael.ApplicationEvaluationLinkSetId ");
            else
                command.Append("        InstrumentParamNamedSetVerion AS v ON v.Place2AppEvalLinkSetId = ael.ApplicationEvaluationLinkSetId ");

            command.Append("WHERE   v.VersionSetId = @id                                                                                    ");
            // Sorted by set, then application type, then display sequence, so links come back
            // grouped per application type in display order.
            command.Append("ORDER BY ael.ApplicationEvaluationLinkSetId, ael.ApplicationTypeId, ael.DisplaySequenceId, ael.EvaluationTypeId ");

            using (DataManager dataManager = new DataManager())
            {
                // The selected column names match this class's property names, one EvaluationLink
                // per row.
                list = dataManager.ExecuteSelect<EvaluationLink>(command.ToString(), new SerializableDictionary<string, object>
                {
                    {"@id", versionId}
                });
            }

            return list;
        }

        public static EvaluationLink GetEvaluationLink(int EvaluationTypeId, Place.Places place, int ApplicationTypeId)
        {

            List<EvaluationLink> list = new List<EvaluationLink>();

            StringBuilder command = new StringBuilder();
            command.Append("SELECT  ael.ApplicationEvaluationLinkSetId, ael.ApplicationTypeId, ael.EvaluationTypeId, ael.DisplaySequenceId, ael.NumberOfDecimals  ");
            command.Append("FROM    ApplicationEvaluationLink AS ael INNER JOIN                                                             ");

            if (place == Places.Place1)
                command.Append("        InstrumentParamNamedSetVerion AS v ON v.Place1AppEvalLinkSetId = ael.ApplicationEvaluationLinkSetId ");
            else
                command.Append("        InstrumentParamNamedSetVerion AS v ON v.Place2AppEvalLinkSetId = ael.ApplicationEvaluationLinkSetId ");
            // Keeps only versions named as current by a Config row; the WHERE clause then requires
            // that row to be active.
            command.Append("        JOIN Config cf ON cf.CurrentParamVersionId = v.VersionSetId ");
            command.Append("WHERE  cf.IsCurrentlyActive = 1 and ael.ApplicationTypeId = @ApplicationTypeId and ael.EvaluationTypeId=@EvaluationTypeId");


            using (DataManager dataManager = new DataManager())
            {
                list = dataManager.ExecuteSelect<EvaluationLink>(command.ToString(), new SerializableDictionary<string, object>
                {
                    {"@ApplicationTypeId", ApplicationTypeId},
                    {"@EvaluationTypeId", EvaluationTypeId}
                });
            }
            // Several rows can match, and the query has no ORDER BY, so which matching row comes
            // first is not fixed.
            if (list.Count > 0)
            {
                return list[0];
            }
            // With no match, a new instance is returned instead of null, with every id and
            // NumberOfDecimals at 0.
            return new EvaluationLink();
        }

        [CLSCompliant(false)]
        public override void Save(TransactionalExecuter executer, SerializableDictionary<string, object> parameters = null)
        {
            // Always throws; individual links are persisted only through SaveEvaluationLinkSet.
            throw new NotImplementedException("Removed from object");
        }

        public object Clone()
        {
            // NumberOfDecimals is set through its setter, so the copy raises a change only when
            // the value is not 0: cloning a link with 3 raises NumberOfDecimals once on the new
            // object.
            return new EvaluationLink()
            {
                ApplicationEvaluationLinkSetId = ApplicationEvaluationLinkSetId,
                ApplicationTypeId = ApplicationTypeId,
                DisplaySequenceId = DisplaySequenceId,
                EvaluationTypeId = EvaluationTypeId,
                NumberOfDecimals = NumberOfDecimals
            };
        }
    }
}
