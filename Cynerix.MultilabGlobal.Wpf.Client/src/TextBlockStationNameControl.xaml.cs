/*
 * Code-behind for a user control whose only logic is loading its XAML layout in the constructor;
 * it holds no state or behaviour of its own.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
    public partial class TextBlockStationNameControl : UserControl
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public TextBlockStationNameControl()
        {
            InitializeComponent();
        }
    }
}
