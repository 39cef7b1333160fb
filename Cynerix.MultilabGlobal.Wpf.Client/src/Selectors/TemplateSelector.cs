/*
 * Maps a UsedParameter to an editor template by the first character of its ParamValueType, so each
 * parameter can be edited with a control suited to its kind of value. The fourteen templates are
 * assigned from XAML, and VersionComparisonDataTemplateSelector repeats this letter mapping with
 * two more letters. Null items and unknown letters get DefaultDataTemplate, not the base
 * selector's result.
 */
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using System.Windows.Controls;
using System.Windows;

namespace Cynerix.MultilabGlobal.Wpf.Client.Selectors
{
    public class TemplateSelector : DataTemplateSelector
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
        
       
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {

            if (item != null)
            {
                // Cast directly, so the bound item must be a UsedParameter.
                UsedParameter usedParameter = ((UsedParameter)item);
                string parameterType = usedParameter.ParamValueType;

                // Only the first character decides, and the match is case-sensitive: a value
                // starting with "D" selects DecimalDataTemplate, while one starting with "d"
                // reaches the default. ParamValueType must be non-empty for this index to succeed.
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
               }

            }

            // Shared fallback for a null item and for any first letter not listed in the switch.
            return this.DefaultDataTemplate;
        }

    }
}
