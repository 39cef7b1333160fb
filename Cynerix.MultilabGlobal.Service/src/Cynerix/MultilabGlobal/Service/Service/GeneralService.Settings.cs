using System.Collections.Generic;
using System.Data;
using System.Linq;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.MultiLanguage;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;

namespace Cynerix.MultilabGlobal.Service.Service
{
	/// <summary>
	///     Saving a whole settings version and comparing versions.
	/// </summary>
	public partial class GeneralService
	{
		/// <summary>
		/// Only these two places are saved and compared.
		/// </summary>
		private static readonly Places[] SettingsPlaces = { Places.Place1, Places.Place2 };

		/// <summary>
		/// Stores the settings as a new version of the named set (a new named set when it has none
		/// yet) and returns its id; it is not activated. Parameters, telegrams, registers,
		/// communications, evaluation links, scoreboard metadata and power management each get new
		/// sets. The parts the settings editor does not save (basic setup, place configuration,
		/// formulas, scoreboard evaluation links) keep the sets of the version the editor started
		/// from, or of the active one.
		/// </summary>
		public int SaveSettings(SettingsDetails settings, SettingsVersion configSettings, bool copyPresetNameToNewVersion)
		{
			// The base is the version the editor started from, or the active one when none is
			// given; the parts not saved here come from it.
			int baseVersionId = configSettings.VersionSetId > 0 ? configSettings.VersionSetId : SettingsVersion.GetCurrentVersionId();
			int versionId;
			// Every insert up to Commit runs in one transaction.
			using (var executer = new TransactionalExecuter(IsolationLevel.ReadCommitted))
			{
				int namedSetId = configSettings.NamedSetId;
				// Without a named set, a new one is created from the version's name, and its id is
				// read right after the insert.
				if (namedSetId <= 0)
				{
					executer.ExecuteSave("INSERT INTO InstrumentParamNamedSet (Name) VALUES (@name)",
						new SerializableDictionary<string, object> { { "@name", configSettings.Name ?? string.Empty } });
					namedSetId = executer.GetScopeIdentity();
				}

				var ids = new SerializableDictionary<string, object> { { "@namedSetId", namedSetId }, { "@info", configSettings.Comment ?? string.Empty }, { "@base", baseVersionId } };
				foreach (Places place in SettingsPlaces)
				{
					// These prefixes must match the @place1…/@place2… parameters in the final
					// INSERT.
					string prefix = place == Places.Place1 ? "@place1" : "@place2";
					// A place with no parameters still gets an empty set, so the version always
					// has a set id for it.
					ids.Add(prefix + "UsedSet", SaveParameterSet(executer, settings.Parameters != null && settings.Parameters.ContainsKey(place) ? settings.Parameters[place].Values : Enumerable.Empty<UsedParameter>()));
					ids.Add(prefix + "EvalLinks", EvaluationLink.SaveEvaluationLinkSet(executer, ForPlace(settings.EvalutionLinks, place)));
					ids.Add(prefix + "Metadata", ScoreboardMetadata.SaveMetadata(executer, ForPlace(settings.ScoreboardMetadata, place)));
				}

				// Registers are saved before communications. Value maps each old register id to
				// its new copy, for example 12 to 57.
				KeyValuePair<int, SerializableDictionary<int, int>> registers = Register.SaveRegisters(executer, settings.Registers ?? new List<Register>());
				List<Communication> communications = settings.CommunicationSettings ?? new List<Communication>();
				// Communications link to registers by id: point them at the copies just saved.
				foreach (Communication communication in communications.Where(c => c.Register != null && registers.Value.ContainsKey(c.Register.RegisterId)))
				{
					// This changes the caller's Communication objects in place.
					communication.Register.RegisterId = registers.Value[communication.Register.RegisterId];
				}
				ids.Add("@registerSet", registers.Key);
				ids.Add("@telegramSet", Telegram.SaveTelegrams(executer, settings.Telegrams ?? new List<Telegram>()).Key);
				ids.Add("@communicationSet", Communication.SaveNewSet(executer, communications));
				// With no power management given, the base version's settings are inserted as a
				// new version.
				ids.Add("@powerManagement", (settings.WirelessPowerManagementSettings ?? WirelessPowerManagement.GetByVersionId(baseVersionId)).InsertNewVersion(executer));

				// VersionNumber is one more than the named set's highest, for example 4 when 3
				// exists, or 1 for a new set. With no row at @base the SELECT yields nothing and
				// no version row is inserted.
				executer.ExecuteSave(
					"INSERT INTO InstrumentParamNamedSetVerion (NamedSetId, VersionNumber, Info, Place1UsedSet, Place2UsedSet, CommunicationSetId, BasicSetupId, PlaceConfigSetId, " +
					"PowerManagementId, CurrentFormulaSetId, CurrentTelegramSetId, CurrentRegisterSetId, Place1AppEvalLinkSetId, Place2AppEvalLinkSetId, " +
					"Place1AppEvalLinkScoreboardSetId, Place2AppEvalLinkScoreboardSetId, Place1ScoreboardMetadataSetId, Place2ScoreboardMetadataSetId, MarkedForRemoval) " +
					"SELECT @namedSetId, (SELECT ISNULL(MAX(VersionNumber), 0) + 1 FROM InstrumentParamNamedSetVerion WHERE NamedSetId = @namedSetId), @info, " +
					"@place1UsedSet, @place2UsedSet, @communicationSet, b.BasicSetupId, b.PlaceConfigSetId, @powerManagement, b.CurrentFormulaSetId, @telegramSet, @registerSet, " +
					"@place1EvalLinks, @place2EvalLinks, b.Place1AppEvalLinkScoreboardSetId, b.Place2AppEvalLinkScoreboardSetId, @place1Metadata, @place2Metadata, 0 " +
					"FROM InstrumentParamNamedSetVerion b WHERE b.VersionSetId = @base", ids);
				versionId = executer.GetScopeIdentity();
				executer.Commit();
			}

			// The preset is saved after the commit, outside the transaction.
			if (copyPresetNameToNewVersion && !string.IsNullOrEmpty(configSettings.PresetName))
			{
				SaveSettingPreset(new SettingPreset { Name = configSettings.PresetName, VersionSetId = versionId });
			}
			return versionId;
		}

		public void ImportSettings(SettingsDetails settings, SettingsVersion configSettings)
		{
			// An import never carries the preset name over.
			SaveSettings(settings, configSettings, false);
		}

		/// <summary>
		/// The parameters whose values differ between the versions, one value per version in the
		/// order of the ids.
		/// </summary>
		public List<VersionComparePropertyItem> GetSettingsVersionDifferencesById(params int[] versionsId)
		{
			var differences = new List<VersionComparePropertyItem>();
			foreach (Places place in SettingsPlaces)
			{
				// One parameter map per version, in the order of the ids, with English names.
				List<SerializableDictionary<int, UsedParameter>> versions = versionsId.Select(id => UsedParameter.GetCurrentParameterValues(place, LanguageEnum.ENG, id)).ToList();
				// Covers every parameter id found in any version, in ascending order.
				foreach (int parameterId in versions.SelectMany(v => v.Keys).Distinct().OrderBy(id => id))
				{
					// A parameter missing from a version becomes null and shows as an empty value,
					// so missing from a version counts as a difference.
					List<UsedParameter> parameters = versions.Select(v => v.ContainsKey(parameterId) ? v[parameterId] : null).ToList();
					List<string> values = parameters.Select(ValueText).ToList();
					// For example "5", "5", "" has two distinct values, so the parameter is
					// listed.
					if (values.Distinct().Count() > 1)
					{
						// At least one version has this id, because it was taken from their keys.
						UsedParameter any = parameters.First(p => p != null);
						differences.Add(new VersionComparePropertyItem
						{
							Name = place + ": " + (any.TranslatedParamName ?? ((ParameterName)parameterId).ToString()),
							ParamValueType = any.ParamValueType,
							Values = values
						});
					}
				}
			}
			return differences;
		}

		private static string ValueText(UsedParameter parameter)
		{
			if (parameter == null)
			{
				return string.Empty;
			}
			// Uses the first value that is set, in the order bit, integer, decimal, text. Decimals
			// are formatted in the current culture.
			return (parameter.ParamBitValue?.ToString() ?? parameter.ParamIntegerValue?.ToString() ?? parameter.ParamDecimalValue?.ToString()
				?? parameter.ParamAlphanumericValue) ?? string.Empty;
		}

		private static List<T> ForPlace<T>(SerializableDictionary<Places, List<T>> perPlace, Places place)
		{
			// A missing or null list for the place is saved as an empty set.
			return perPlace != null && perPlace.ContainsKey(place) && perPlace[place] != null ? perPlace[place] : new List<T>();
		}

		private static int SaveParameterSet(TransactionalExecuter executer, IEnumerable<UsedParameter> parameters)
		{
			// The set row is created even when there are no parameters.
			executer.ExecuteSave("INSERT INTO InstrumentParamSetInUse (CreateDt) VALUES (GETDATE())");
			int setId = executer.GetScopeIdentity();
			foreach (UsedParameter parameter in parameters)
			{
				executer.ExecuteSave(
					"INSERT INTO InstrumentParamUsedValue (ParamSetId, ParamNameId, ParamValueDefaultBit, ParamValueDefaultInt, ParamValueDefaultDecimal, ParamValueDefaultAlphanumeric) " +
					"VALUES (@setId, @nameId, @bit, @int, @decimal, @text)",
					new SerializableDictionary<string, object>
					{
						{ "@setId", setId }, { "@nameId", parameter.ParamNameId }, { "@bit", parameter.ParamBitValue }, { "@int", parameter.ParamIntegerValue },
						{ "@decimal", parameter.ParamDecimalValue }, { "@text", parameter.ParamAlphanumericValue }
					});
			}
			return setId;
		}
	}
}
