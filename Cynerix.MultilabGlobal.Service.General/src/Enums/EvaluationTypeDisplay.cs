/*
 * Pairs evaluation type values with translated labels and offers two fixed lists of them. The
 * labels are fetched from the localization manager each time a list is built, so they follow the
 * language active at that moment. Both setters raise a change notification only when the new value
 * differs from the stored one, so repeated assignments of the same value stay silent.
 */
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using System.Collections.Generic;

namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    public class EvaluationTypeDisplay : DataEntityBase
    {
        private EvaluationType _evaluationTypeEnum;

        public EvaluationType EvaluationTypeEnum
        {
            get
            {
                return _evaluationTypeEnum;
            }
            set
            {
                // Comparing first keeps no-op assignments from notifying bound listeners.
                if (_evaluationTypeEnum != value)
                {
                    _evaluationTypeEnum = value;
                    OnPropertyChanged("EvaluationTypeEnum");
                }
            }
        }

        private string _displayValue;

        public string DisplayValue
        {
            get
            {
                return _displayValue;
            }
            set
            {
                // For strings, != compares contents, so an equal string in a different instance
                // does not count as a change.
                if (_displayValue != value)
                {
                    _displayValue = value;
                    OnPropertyChanged("DisplayValue");
                }
            }
        }

        /// <summary>
        /// Returns a new list with two entries, EndToStart then StartToEnd. Callers that change it
        /// do not affect later calls.
        /// </summary>
        public static List<EvaluationTypeDisplay> SelectAll()
        {
            var lst = new List<EvaluationTypeDisplay>
            {
                new EvaluationTypeDisplay
                {
                    // The translation lookup runs here, at list construction, not when the label
                    // is later read.
                    EvaluationTypeEnum = EvaluationType.EndToStart,
                    DisplayValue = LocalizationManager.GetTranslatedText("EvaluationTypeEndToStart")
                },
                new EvaluationTypeDisplay
                {
                    EvaluationTypeEnum = EvaluationType.StartToEnd,
                    DisplayValue = LocalizationManager.GetTranslatedText("EvaluationTypeStartToEnd")
                }
            };

            return lst;
        }

        /// <summary>
        /// Returns the same two entries as SelectAll with BestArea placed first, three in total.
        /// BestArea's translation key ends in Window, unlike the others.
        /// </summary>
        public static List<EvaluationTypeDisplay> SelectHMTypes()
        {
            var lst = new List<EvaluationTypeDisplay>
            {
                new EvaluationTypeDisplay
                {
                    EvaluationTypeEnum = EvaluationType.BestArea,
                    DisplayValue = LocalizationManager.GetTranslatedText("EvaluationTypeBestAreaWindow")
                },
                new EvaluationTypeDisplay
                {
                    EvaluationTypeEnum = EvaluationType.EndToStart,
                    DisplayValue = LocalizationManager.GetTranslatedText("EvaluationTypeEndToStart")
                },
                new EvaluationTypeDisplay
                {
                    EvaluationTypeEnum = EvaluationType.StartToEnd,
                    DisplayValue = LocalizationManager.GetTranslatedText("EvaluationTypeStartToEnd")
                }
            };

            return lst;
        }
    }
}
