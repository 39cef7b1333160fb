using System.Windows.Controls;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.CustomControl
{
    /// <summary>
    /// Simple TextBlock with a definde Style not to enrich the XAML files too much 
    /// </summary>
    class TextBlockVersionCompareDefaults : TextBlock
    {
        /// <summary>
        /// Adds nothing to TextBlock; any look must come from a style.
        /// </summary>
        public TextBlockVersionCompareDefaults()
        {
           
        }
    }
}
