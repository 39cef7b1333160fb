/*
 * Code-behind for a header control that exposes its title as a dependency property so XAML can
 * bind to it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.Assets;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
    public partial class PageHeader : UserControl
    {
        public PageHeader()
        {
            // Required to initialize variables
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to an empty string and binds two-way by default, so bindings that omit Mode
        /// write changes back to their source.
        /// </summary>
        public static readonly DependencyProperty ViewTitleProperty =
            DependencyProperty.Register("ViewTitle", typeof(string), typeof(PageHeader), new FrameworkPropertyMetadata(String.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public string ViewTitle
        {
            get { return (string)GetValue(ViewTitleProperty); }
            set { SetValue(ViewTitleProperty, value); }
        }


    }


}
