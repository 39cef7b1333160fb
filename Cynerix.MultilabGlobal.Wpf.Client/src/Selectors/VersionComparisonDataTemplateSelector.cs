/*
 * Chooses the template for one property row of a version comparison from the first character of
 * its ParamValueType. The thirteen letters it shares with TemplateSelector map to the same
 * templates, and X and Y select SettingValueTemplate and TranslatedSettingValue. Templates come
 * from XAML, and a null item or unlisted letter gets DefaultDataTemplate. The class has no access
 * modifier, so it is internal to its assembly.
 */
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using System.Windows.Controls;
using System.Windows;

namespace Cynerix.MultilabGlobal.Wpf.Client.Selectors
{
    class VersionComparisonDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultDataTemplate { get; set; }
        public DataTemplate ColorDataTemplate { get; set; }
        public DataTemplate BooleanDataTemplate { get; set; }
        public DataTemplate DecimalDataTemplate { get; set; }
        public DataTemplate IntegerDataTemplate { get; set; }
        public DataTemplate StringDataTemplate { get; set; }
        public DataTemplate TemperatureScaleDataTemplate { get; set; }
        public DataTemplate ThermoCoupleTypeDataTemplate { get; set; }
        public DataTemplate BurnOutDataTemplate { get; set; }
        public DataTemplate EvaluationTypeDataTemplate { get; set; }
        public DataTemplate HeatNumberModeTemplate { get; set; }
        public DataTemplate UnitTemplate { get; set; }
        public DataTemplate EvaluationTypeEntityTemplate { get; set; }
        public DataTemplate SlacModeTemplate { get; set; }
        public DataTemplate SettingValueTemplate { get; set; }
        public DataTemplate TranslatedSettingValue { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {

            if (item != null)
            {
                // Cast directly, so the bound item must be a VersionComparePropertyItem.
                VersionComparePropertyItem usedParameter = ((VersionComparePropertyItem)item);
                string parameterType = usedParameter.ParamValueType;

                // Only the first character counts, and case matters: a value beginning with "X"
                // picks SettingValueTemplate, while one beginning with "x" falls to the default.
                // ParamValueType must be non-empty for this index to succeed.
                switch(parameterType.ToCharArray()[0])
                {
                    case 'B':
                        return this.BooleanDataTemplate;
                    case 'D':
                        return this.DecimalDataTemplate;
                    case 'I':
                        return this.IntegerDataTemplate;
                    case 'A':
                        return this.StringDataTemplate;
                    case 'C':
                        return this.ColorDataTemplate;
                    case 'S':
                         return this.TemperatureScaleDataTemplate;
                    case 'T':
                        return this.ThermoCoupleTypeDataTemplate;
                    case 'O':
                        return this.BurnOutDataTemplate;
                    case 'P':
                        return this.EvaluationTypeDataTemplate;
                    case 'M':
                        return this.HeatNumberModeTemplate;
                    case 'E':
                        return this.EvaluationTypeEntityTemplate;
                    case 'U':
                        return this.UnitTemplate;
                    case 'G':
                        return this.SlacModeTemplate;
                    // X and Y are the only letters that TemplateSelector does not handle.
                    case 'X':
                        return this.SettingValueTemplate;
                    case 'Y':
                        return this.TranslatedSettingValue;
                }

            }

            // Returned for a null item and for any letter outside the switch.
            return this.DefaultDataTemplate;
        }

    }
}
