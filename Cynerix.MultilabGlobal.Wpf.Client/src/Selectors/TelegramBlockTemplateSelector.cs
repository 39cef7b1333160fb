/*
 * Chooses the WPF DataTemplate for a telegram block by switching on the block's TypeId and
 * returning one of the template properties. The templates are assigned from outside and are the
 * only state the selector holds. Most block types map to their own property, and several share the
 * read-only one. Any template property left unassigned makes its block types get null.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using Cynerix.MultilabGlobal.Telegrams;
using Cynerix.MultilabGlobal.Telegrams.Enums;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client.Selectors
{
    public class TelegramBlockTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Each of these properties starts as null and is returned as it stands, so a block type
        /// whose property is never assigned gets null instead of DefaultDataTemplate.
        /// </summary>
        public DataTemplate CalculatedBlockDataTemplate { get; set; }
        public DataTemplate CalculatedTypeDataTemplate { get; set; }
        public DataTemplate ControlCharacterDataTemplate { get; set; }
        public DataTemplate EvaluatedBlockDataTemplate { get; set; }
        public DataTemplate EvaluatedTypeDataTemplate { get; set; }
        public DataTemplate EvaluationByteDataTemplate { get; set; }
        public DataTemplate ResistanceDataTemplate { get; set; }
        public DataTemplate TextBlockDataTemplate { get; set; }
        public DataTemplate ResultBlockDataTemplate { get; set; }
        public DataTemplate ResultBlockTypeDataTemplate { get; set; }
        /// <summary>
        /// DefaultDataTemplate is returned only for non-null blocks whose TypeId matches none of
        /// the cases below.
        /// </summary>
        public DataTemplate DefaultDataTemplate { get; set; }
        public DataTemplate NotEditableDataTemplate { get; set; }
        public DataTemplate SamplesDataTemplate { get; set; }
        public DataTemplate SampleDataTemplate { get; set; }
        public DataTemplate SampleIndexDataTemplate { get; set; }

        /// <summary>
        /// The item must be a TelegramBlockBase. Unlike TelegramBlockFormatTemplateSelector,
        /// unlisted block types get DefaultDataTemplate here. Only a null item reaches the base
        /// implementation, which returns null.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {

            if (item != null)
            {
                // This is a hard cast, so a non-null item that is not a TelegramBlockBase throws
                // InvalidCastException; for example, a string item fails here and never reaches
                // the default case.
                switch (((TelegramBlockBase)item).TypeId)
                {
                    case TelegramBlockTypes.Calculated:
                        return this.CalculatedBlockDataTemplate;

                    // Each block type and its Type counterpart (Calculated and CalculatedType,
                    // Evaluated and EvaluatedType, Result and ResultType) uses a separate
                    // property, so both templates of a pair must be assigned.
                    case TelegramBlockTypes.CalculatedType:
                        return this.CalculatedTypeDataTemplate;
                    case TelegramBlockTypes.ControlCharacter:
                        return this.ControlCharacterDataTemplate;
                    case TelegramBlockTypes.Evaluated:
                        return this.EvaluatedBlockDataTemplate;
                    case TelegramBlockTypes.EvaluatedType:
                        return this.EvaluatedTypeDataTemplate;
                    case TelegramBlockTypes.EvaluationByte:
                        return this.EvaluationByteDataTemplate;
                    case TelegramBlockTypes.Resistance:
                        return this.ResistanceDataTemplate;
                    case TelegramBlockTypes.Text:
                        return this.TextBlockDataTemplate;
                    case TelegramBlockTypes.Result:
                        return this.ResultBlockDataTemplate;
                    case TelegramBlockTypes.ResultType:
                        return this.ResultBlockTypeDataTemplate;

                    // These six block types share the read-only template.
                    case TelegramBlockTypes.MeasurementTime:
                    case TelegramBlockTypes.Length:
                    case TelegramBlockTypes.Index:
                    case TelegramBlockTypes.Version:
                    case TelegramBlockTypes.Status:
                    case TelegramBlockTypes.StatusType:
                        return this.NotEditableDataTemplate;
                    // Samples, Sample and SampleIndex each have their own template rather than
                    // sharing one.
                    case TelegramBlockTypes.Samples:
                       return this.SamplesDataTemplate;
                    case TelegramBlockTypes.Sample:
                        return this.SampleDataTemplate;
                    case TelegramBlockTypes.SampleIndex:
                        return this.SampleIndexDataTemplate;

                    // A new TelegramBlockTypes value shows with DefaultDataTemplate until it gets
                    // its own case here.
                    default:
                        return this.DefaultDataTemplate;
                }
            }
            // Only a null item reaches this line, because every non-null item returns from inside
            // the switch.
            return base.SelectTemplate(item, container);
        }
    }
}
