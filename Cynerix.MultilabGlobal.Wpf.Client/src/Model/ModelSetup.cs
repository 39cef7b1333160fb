/*
 * Groups the parameters of each place by application type for the setup screen. The constructor
 * receives per-place parameter dictionaries and the instrument mode, then builds
 * GroupedCurrentParameterValues, keyed first by translated place name and then by translated
 * application type. During grouping every parameter's translated name is rewritten into a
 * localization key and replaced with its translation. Obsolete parameters are left out of the
 * groups but stay in CurrentParameterValues.
 */
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using Cynerix.iM2.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;


namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    public class ModelSetup : ModelBase
    {
        #region Fields
        /// <summary>
        /// Source data per place, keyed by an integer per parameter; grouping reads from it.
        /// </summary>
        private SerializableDictionary<Places, SerializableDictionary<int, UsedParameter>> _currentParameterValues;
        /// <summary>
        /// Built by GetParameters; both levels use translated text as keys.
        /// </summary>
        private SerializableDictionary<String, SerializableDictionary<String, List<UsedParameter>>> _groupedCurrentParameterValues;
        #endregion

        #region Properties
        public SerializableDictionary<Places, SerializableDictionary<int, UsedParameter>> CurrentParameterValues
        {
            get { return _currentParameterValues; }
            set { _currentParameterValues = value; }
        }
        public SerializableDictionary<String, SerializableDictionary<String, List<UsedParameter>>> GroupedCurrentParameterValues
        {
            get { return _groupedCurrentParameterValues; }
            set { _groupedCurrentParameterValues = value; }
        }

        private InstrumentMode _stationMode;
        #endregion

        #region Constructor
        public ModelSetup(SerializableDictionary<Places, SerializableDictionary<int, UsedParameter>> Parameters, InstrumentMode stationMode)
        {
            _currentParameterValues = Parameters;
            _stationMode = stationMode;

            // Wraps the grouping in an execution timing log entry.
            using (new ExecutionLogger("ModelSetup.InitializeModel.GetParameters"))
            {
                GetParameters();
            }
        }
        #endregion

        private bool _parametersChanged = false;

        /// <summary>
        /// Raises a notification only when the value actually changes.
        /// </summary>
        public bool ParametersChanged
        {
            get { return _parametersChanged; }

            set
            {
                if (value != _parametersChanged)
                {
                    _parametersChanged = value;
                    OnPropertyChanged("ParametersChanged");
                }
            }
        }

        /// <summary>
        /// Get the parameters and order them by their categories
        /// </summary>
        private void GetParameters()
        {
            using (new ExecutionLogger("ModelSetup.InitializeModel.GroupedCurrentParameterValues"))
            {
                _groupedCurrentParameterValues = new SerializableDictionary<String, SerializableDictionary<String, List<UsedParameter>>>();
                foreach (KeyValuePair<Places, SerializableDictionary<int, UsedParameter>> positionParameters in this.CurrentParameterValues)
                {
                    // In single station mode only the parameters of place 1 are grouped.
                    if (this._stationMode == InstrumentMode.SingleStationMode && positionParameters.Key != Places.Place1)
                    {
                        continue;
                    }

                    // Groups are formed on the raw ApplicationTypeDesc before any translation.
                    IEnumerable<IGrouping<String, UsedParameter>> groupby = this.CurrentParameterValues[positionParameters.Key].Values.GroupBy(par => par.ApplicationTypeDesc);
                    SerializableDictionary<String, List<UsedParameter>> sdic = new SerializableDictionary<string, List<UsedParameter>>();

                    foreach (IGrouping<String, UsedParameter> group in groupby)
                    {
                        // The rename runs on all parameters of the group, obsolete ones included,
                        // and changes the shared objects, so CurrentParameterValues sees the new
                        // names too.
                        group.ToList().ForEach(OnAction);
                        // The group key becomes a localization key by turning spaces and hyphens
                        // into underscores, for example "Bath level" becomes "Bath_level" before
                        // lookup.
                        sdic.Add(LocalizationManager.GetTranslatedText(group.Key.Replace(" ", "_").Replace("-", "_")), group.ToList().FindAll(p => p.IsObsolete == false));
                    }

                    this.GroupedCurrentParameterValues.Add(LocalizationManager.GetTranslatedText(positionParameters.Key.ToString()), sdic);
                }
            }
        }

        private static void OnAction(UsedParameter e)
        {
            // Names starting with "bathlevel emf:" in any letter case are left untouched.
            if (e.TranslatedParamName.ToLowerInvariant().StartsWith("bathlevel emf:"))
            {
                return;
            }

            string moduleText = e.TranslatedParamName;
            // Removes each parenthesized part along with the whitespace before it. Example: "Temp.
            // (max) [C]" becomes "Temp. [C]", then the steps below give the key "Temp_C".
            moduleText = Regex.Replace(moduleText, "\\s\\(.+?\\)", "");
            moduleText = moduleText.Replace(".", "");
            moduleText = moduleText.Replace(" ", "_");
            moduleText = moduleText.Replace("/", "_");
            moduleText = moduleText.Replace("-", "_");
            moduleText = moduleText.Replace("[", "");
            moduleText = moduleText.Replace("]", "");
            e.TranslatedParamName = LocalizationManager.GetTranslatedText(moduleText);
            // The looked-up text is cleaned again: brackets are dropped and underscores shown as
            // spaces.
            e.TranslatedParamName = e.TranslatedParamName.Replace("[", "");
            e.TranslatedParamName = e.TranslatedParamName.Replace("]", "");
            e.TranslatedParamName = e.TranslatedParamName.Replace("_", " ");
        }

        public void SaveParameters(SerializableDictionary<Places, SerializableDictionary<int, UsedParameter>> parameters)
        {
            MessageBox.Show("OLD!");
        }
    }
}
