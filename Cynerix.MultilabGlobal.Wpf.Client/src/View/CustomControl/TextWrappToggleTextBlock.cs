/*
 * A TextBlock that trims overflowing text with a trailing ellipsis and reserves at least 300 by 40
 * units.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.CustomControl
{
    internal class TextWrappToggleTextBlock : TextBlock
    {
        public TextWrappToggleTextBlock()
        {
            this.TextTrimming = TextTrimming.CharacterEllipsis;
            this.MinHeight = 40;
            this.MinWidth = 300;
        }
    }
}
