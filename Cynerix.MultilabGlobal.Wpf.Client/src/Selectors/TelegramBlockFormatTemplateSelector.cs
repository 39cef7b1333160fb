/*
 * Chooses a display template for a telegram block format from its TypeId. The four binary numeric
 * formats share one template, while ASCII, date-time, double-as-text and Int8 binary formats each
 * get their own. All templates are set from XAML, and null items or unmapped types go to the base
 * selector.
 */
using System;
using System.Text;
using System.Windows.Controls;
using System.Windows;

namespace Cynerix.MultilabGlobal.Wpf.Client.Selectors
{
    public class TelegramBlockFormatTemplateSelector : DataTemplateSelector
    {
        public DataTemplate AsciiDataTemplate { get; set; }
        public DataTemplate DateTimeDataTemplate { get; set; }
        public DataTemplate BinaryDataTemplate { get; set; }
        public DataTemplate DoubleTextDataTemplate { get; set; }
        public DataTemplate Int8BinaryDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {

            if (item != null)
            {
                // The item must be a FormatBase, because any other type throws on this direct
                // cast.
                switch (((Cynerix.MultilabGlobal.Telegrams.FormatBase)item).TypeId)
                {
                    case Cynerix.MultilabGlobal.Telegrams.Enums.TelegramFormatTypes.Ascii:
                        return this.AsciiDataTemplate;
                    case Cynerix.MultilabGlobal.Telegrams.Enums.TelegramFormatTypes.DateTime:
                        return this.DateTimeDataTemplate;
                    // Float, Int16, Integer and Double binary formats all fall through to the same
                    // BinaryDataTemplate.
                    case Cynerix.MultilabGlobal.Telegrams.Enums.TelegramFormatTypes.FloatBinary:
                    case Cynerix.MultilabGlobal.Telegrams.Enums.TelegramFormatTypes.Int16Binary:
                    case Cynerix.MultilabGlobal.Telegrams.Enums.TelegramFormatTypes.IntegerBinary:
                    case Cynerix.MultilabGlobal.Telegrams.Enums.TelegramFormatTypes.DoubleBinary:
                        return this.BinaryDataTemplate;
                    case Cynerix.MultilabGlobal.Telegrams.Enums.TelegramFormatTypes.DoubleText:
                        return this.DoubleTextDataTemplate;
                    case Cynerix.MultilabGlobal.Telegrams.Enums.TelegramFormatTypes.Int8Binary:
                        return this.Int8BinaryDataTemplate;
                    // Any TelegramFormatTypes value not listed above goes to the base selector,
                    // which returns null.
                    default:
                        return base.SelectTemplate(item, container);
                }
            }
            return base.SelectTemplate(item, container);
        }


    }
}
