/*
 * Builds a side-by-side comparison of several settings versions for a DataGrid. The constructor
 * loads the property differences for the given version ids into the model and builds one header
 * label per id, in the order the ids were given. GetDynamicColumns turns each label into a
 * template column whose cells bind to VersionsValue at that label's position. A template selector
 * on each column then picks, per row, a template whose converter turns the raw value into display
 * text.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Converters;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.Selectors;
using Cynerix.MultilabGlobal.Wpf.Client.View.CustomControl;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    internal class ViewModelSettingsDifferences : ViewModelBase
    {

        public ModelSettingsDifferences Model
        {
            get;
            set;
        }

        /// <summary>
        /// Header labels, one per requested version id; a label's position is the index its column
        /// binds to in each row's VersionsValue.
        /// </summary>
        List<string> comparedVersions;

        public ViewModelSettingsDifferences(List<int> versions)
        {
            Model = new ModelSettingsDifferences();
            var results = Utils.GetSettingsVersionDifferencesById(versions.ToArray());
            Model.SettingsDifferencesCollection = new ObservableCollection<VersionComparePropertyItem>(results);
            var names = Utils.GetSettingsVersionByVersionId(versions.ToArray());
            comparedVersions = new List<string>();
            versions.ForEach(id =>
            {
                // Each id needs a matching entry; with none, sv is null and reading its Name on
                // the next line throws.
                var sv = names.Where(n => n.VersionSetId == id).FirstOrDefault();
                // For example, a version named "Line A" with number 3 gives the header "Line A -
                // 3".
                comparedVersions.Add(sv.Name + " - " + sv.VersionNumber.ToString());
            });
            
        }

        internal IEnumerable<DataGridTemplateColumn> GetDynamicColumns()
        {
            foreach (var comparedVersion in comparedVersions)
	        {
                // IndexOf returns the first match, so two identical labels (such as the same id
                // passed twice) both bind to the first one's index and show the same values.
                // Columns are created lazily, anew on each enumeration.
                yield return GetDynamicColumn(comparedVersion, comparedVersions.IndexOf(comparedVersion));
	        }
        }

        private DataGridTemplateColumn GetDynamicColumn(string columnHeader, int bindIndex)
        {
            // Every column gets the same star weight, so the columns share the spare width equally
            // and never shrink below 300.
            DataGridTemplateColumn  dynamicColumn = new DataGridTemplateColumn
                                                        {
                                                            Header = columnHeader,
                                                            MinWidth = 300,
                                                            Width = new DataGridLength(300, DataGridLengthUnitType.Star)
                                                        };

            // Both TextBlockVersionCompareDefaults templates get a background panel from
            // GetDataTemplate; one translates the value through LocalizationConverter, the other
            // shows it as stored.
            var localizedTextDataTemplate = GetDataTemplate<TextBlockVersionCompareDefaults>(bindIndex, new LocalizationConverter());


            var settingValueDataTemplate = GetDataTemplate<TextBlockVersionCompareDefaults>(bindIndex, null);
            var defaultDataTemplate = GetDataTemplate<TextBlock>(bindIndex, null);
            var booleanDataTemplate = GetDataTemplate<TextBlock>(bindIndex, new BooleanToStringConverter());
            var temperatureScaleDataTemplate = GetDataTemplate<TextBlock>(bindIndex, new IntToTemperatureScaleConverter());
            var thermoCoupleTypeDataTemplate = GetDataTemplate<TextBlock>(bindIndex, new IntToThermoCoupleTypeConverter());
            var burnOutDataTemplate = GetDataTemplate<TextBlock>(bindIndex, new IntToBurnoutConverter());
            var evaluationTypeDataTemplate = GetDataTemplate<TextBlock>(bindIndex, new IntToEvaluationTypeConverter());
            var heatNumberModeDataTemplate = GetDataTemplate<TextBlock>(bindIndex, new IntToHeatNumberModeConverter());
            var evaluationTypeEntityTemplate = GetDataTemplate<TextBlock>(bindIndex, new IntToEvaluationTypeEntityConverter());
            var unitDataTemplate = GetDataTemplate<TextBlock>(bindIndex, new IntToUnitConverter());
            var slacModeDataTemplate = GetDataTemplate<TextBlock>(bindIndex, new IntToSlacModeConverter());
            var wrappTextBlockTemplate = GetDataTemplate<TextWrappToggleTextBlock>(bindIndex, null);

            // Color, decimal and integer values share the plain template with no converter, and
            // string values use the wrapping toggle text block; the remaining types each get their
            // own converter.
            VersionComparisonDataTemplateSelector dataTemplateSelector = new VersionComparisonDataTemplateSelector()
                {
                    DefaultDataTemplate = defaultDataTemplate,
                    BooleanDataTemplate = booleanDataTemplate,
                    BurnOutDataTemplate = burnOutDataTemplate,
                    ColorDataTemplate = defaultDataTemplate,
                    DecimalDataTemplate = defaultDataTemplate,
                    EvaluationTypeDataTemplate = evaluationTypeDataTemplate,
                    EvaluationTypeEntityTemplate = evaluationTypeEntityTemplate,
                    HeatNumberModeTemplate = heatNumberModeDataTemplate,
                    IntegerDataTemplate = defaultDataTemplate,
                    SlacModeTemplate = slacModeDataTemplate,
                    StringDataTemplate = wrappTextBlockTemplate,
                    TemperatureScaleDataTemplate = temperatureScaleDataTemplate,
                    ThermoCoupleTypeDataTemplate = thermoCoupleTypeDataTemplate,
                    UnitTemplate = unitDataTemplate,
                    TranslatedSettingValue = localizedTextDataTemplate,
                    SettingValueTemplate = settingValueDataTemplate
                };

            dynamicColumn.CellTemplateSelector = dataTemplateSelector;

            return dynamicColumn;
        }

        private DataTemplate GetDataTemplate<T>(int columnNo, IValueConverter converter)
        {
            // For example, columnNo 2 gives the path "VersionsValue[2]", read from each row's data
            // item.
            Binding binding = new Binding("VersionsValue[" + columnNo + "]");
            if (converter != null) binding.Converter = converter;

            // The layout values below are set through TextBlock's dependency properties on an
            // element of type T.
            FrameworkElementFactory display = new FrameworkElementFactory(typeof(T));
            display.SetBinding(TextBlock.TextProperty, binding);
            display.SetValue(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Left);
            display.SetValue(TextBlock.PaddingProperty, new Thickness(5));
            display.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
            display.SetValue(TextBlock.TextWrappingProperty, TextWrapping.Wrap);
            // NaN leaves the height automatic, so wrapped text can grow the row.
            display.SetValue(TextBlock.HeightProperty, double.NaN);
            DataTemplate dataTemplate = new DataTemplate();
            if (typeof(T) == typeof(TextBlockVersionCompareDefaults))
            {


                // The background is a resource reference, so it is looked up by key at run time
                // and follows later changes to that resource.
                FrameworkElementFactory panelFactory = new FrameworkElementFactory(typeof(Grid));
                panelFactory.SetResourceReference(Grid.BackgroundProperty, "ItemsPanelBackground");
                // A margin of -1 on every side pulls the grid one unit past the edges of the
                // cell's content area.
                panelFactory.SetValue(Grid.MarginProperty, new Thickness(-1));

                panelFactory.AppendChild(display);

                dataTemplate.VisualTree = panelFactory;
            }
            else
            {
                // Other element types are used directly as the template root, with no background
                // panel.
                dataTemplate.VisualTree = display;
            }


            return dataTemplate;
        }
    }
}
