/*
 * Pairs each ADC type value with a fixed English label and returns those pairs as a list. Each
 * property setter raises a change notification through the base class on every assignment, even
 * when the value is unchanged. The labels are literal text and are not passed through
 * localization.
 */
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using System.Collections.Generic;

namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    public class AdcTypeDisplay : DataEntityBase
    {
        private AdcType _AdcTypeEnum;
        private string _DisplayValue;

        public AdcType AdcTypeEnum
        {
            get
            {
                return _AdcTypeEnum;
            }
            set
            {
                _AdcTypeEnum = value;
                // Nothing compares the old and new values first, so assigning the same value still
                // raises the notification.
                OnPropertyChanged("AdcTypeEnum");
            }
        }

        public string DisplayValue
        {
            get
            {
                return _DisplayValue;
            }
            set
            {
                _DisplayValue = value;
                OnPropertyChanged("DisplayValue");
            }
        }


        /// <summary>
        /// Builds a new list on each call, so a caller can change its copy without affecting other
        /// callers. It has seven entries in the order written here, and nothing filters them.
        /// </summary>
        public static List<AdcTypeDisplay> SelectAll()
        {
            var lst = new List<AdcTypeDisplay>
            {
                new AdcTypeDisplay
                {
                    // Object initializers run the property setters, so each entry raises change
                    // notifications while it is built, before anyone could have subscribed.
                    AdcTypeEnum = AdcType.ADC_TYPE_DDL_levelsensor,
                    DisplayValue = "DDL level sensor"
                },
                new AdcTypeDisplay
                {
                    AdcTypeEnum = AdcType.ADC_TYPE_DDL_slagcontact,
                    DisplayValue = "DDL slag contact"
                },
                new AdcTypeDisplay
                {
                    AdcTypeEnum = AdcType.ADC_TYPE_EMF_default,
                    DisplayValue = "DDL EMF default"
                },
                new AdcTypeDisplay
                {
                    AdcTypeEnum = AdcType.ADC_TYPE_Thermocouple_B,
                    DisplayValue = "Thermocouple B"
                },
                new AdcTypeDisplay
                {
                    AdcTypeEnum = AdcType.ADC_TYPE_Thermocouple_K,
                    DisplayValue = "Thermocouple K"
                },
                new AdcTypeDisplay
                {
                    AdcTypeEnum = AdcType.ADC_TYPE_Thermocouple_R,
                    DisplayValue = "Thermocouple R"
                },
                new AdcTypeDisplay
                {
                    AdcTypeEnum = AdcType.ADC_TYPE_Thermocouple_S,
                    DisplayValue = "Thermocouple S"
                }
            };

            return lst;
        }
    }
}
