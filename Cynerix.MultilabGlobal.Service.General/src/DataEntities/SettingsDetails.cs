using System.Collections.Generic;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.MultiLanguage;
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// The whole content of one settings version, as the settings editor loads, edits and saves it.
    /// </summary>
    public class SettingsDetails : DataEntityBase
    {
        public BasicSetup BasicInstrumentSetup { get; set; }

        public SerializableDictionary<Places, SerializableDictionary<int, UsedParameter>> Parameters { get; set; }

        public SerializableDictionary<Places, List<EvaluationLink>> EvalutionLinks { get; set; }

        public SerializableDictionary<Places, List<ScoreboardEvaluationLink>> ScoreboardEvaluationLinks { get; set; }

        public SerializableDictionary<Places, List<ScoreboardMetadata>> ScoreboardMetadata { get; set; }

        public List<Telegram> Telegrams { get; set; }

        public List<Register> Registers { get; set; }

        public WirelessPowerManagement WirelessPowerManagementSettings { get; set; }

        public List<Communication> CommunicationSettings { get; set; }

        public List<Formula> Formulas { get; set; }

        public SerializableDictionary<Places, List<ApplicationDetails>> Applications { get; set; }

        /// <summary>
        /// Loads every part of the version. Each per-place dictionary gets exactly the Place1 and
        /// Place2 keys.
        /// </summary>
        public static SettingsDetails GetSettingsByVersionId(int versionId)
        {
            SettingsDetails settings = new SettingsDetails
            {
                BasicInstrumentSetup = BasicSetup.GetByVersionId(versionId),
                Parameters = new SerializableDictionary<Places, SerializableDictionary<int, UsedParameter>>(),
                EvalutionLinks = new SerializableDictionary<Places, List<EvaluationLink>>(),
                ScoreboardEvaluationLinks = new SerializableDictionary<Places, List<ScoreboardEvaluationLink>>(),
                ScoreboardMetadata = new SerializableDictionary<Places, List<ScoreboardMetadata>>(),
                Telegrams = Telegram.GetByVersionId(versionId),
                Registers = Register.GetByVersionId(versionId),
                WirelessPowerManagementSettings = WirelessPowerManagement.GetByVersionId(versionId),
                CommunicationSettings = Communication.SelectByVersionId(versionId),
                Formulas = Formula.GetFormulasByVersionId(versionId)
            };

            foreach (Places place in new[] { Places.Place1, Places.Place2 })
            {
                // versionId is passed explicitly. The default of -1 would read the active version
                // instead.
                settings.Parameters.Add(place, UsedParameter.GetCurrentParameterValues(place, LanguageEnum.ENG, versionId));
                settings.EvalutionLinks.Add(place, EvaluationLink.GetEvaluationLinks(versionId, place));
                settings.ScoreboardEvaluationLinks.Add(place, ScoreboardEvaluationLink.GetEvaluationLinks(versionId, place));
                settings.ScoreboardMetadata.Add(place, DataEntities.ScoreboardMetadata.GetMetadata(versionId, place));
            }

            // Built from the formulas loaded in the initializer, so it must come after it.
            settings.Applications = ApplicationDetails.GetCurrentApplicationSettings(settings.Formulas);
            // Cleared last so a freshly loaded object counts as unchanged, whatever the steps
            // above set.
            settings.HasChanges = false;
            return settings;
        }

        /// <summary>
        /// Makes the version the one the instrument works with.
        /// </summary>
        public static void ActivateSet(int versionId)
        {
            using (TransactionalExecuter executer = new TransactionalExecuter(System.Data.IsolationLevel.ReadCommitted))
            {
                executer.ExecuteSave(
                    "UPDATE Config SET CurrentParamVersionId = @id, " +
                    "CurrentPlaceConfigurationId = (SELECT PlaceConfigSetId FROM InstrumentParamNamedSetVerion WHERE VersionSetId = @id) " +
                    "WHERE IsCurrentlyActive = 1",
                    new SerializableDictionary<string, object> { { "@id", versionId } });
                executer.Commit();
            }
        }
    }
}
