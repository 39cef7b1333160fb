/*
 * Picks one of four templates, each assigned from XAML, for a bound string value "1" to "4", and
 * hands every other value to the base selector.
 */
using System.Windows.Controls;
using System.Windows;

namespace Cynerix.MultilabGlobal.Wpf.Client.Selectors
{
    public class StatusByteTemplateSelector : DataTemplateSelector
    {
        public DataTemplate StatusByte1Template { get; set; }
        public DataTemplate StatusByte2Template { get; set; }
        public DataTemplate StatusByte3Template { get; set; }
        public DataTemplate StatusByte4Template { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {

            if (item != null)
            {
                // The item is cast directly, so a bound value that is not a string throws
                // InvalidCastException instead of falling through.
                string tmpItem = (string)item;
                switch (tmpItem)
                {
                    case "1":
                        return this.StatusByte1Template;
                    case "2":
                        return this.StatusByte2Template;
                    case "3":
                        return this.StatusByte3Template;
                    case "4":
                        return this.StatusByte4Template;
                }
            }
            // Reached for null and for any other string, such as "5" or "01"; the base
            // DataTemplateSelector returns null.
            return base.SelectTemplate(item, container);
        }
    }
}
