/*
 * A WPF user control that exposes three string dependency properties, so XAML bindings, styles or
 * code can set a channel color, a description and a unit description on it.
 */
#region

using System.Windows;
using System.Windows.Controls;

#endregion

namespace Cynerix.MultilabGlobal.Wpf.Client
{
  public partial class GraphAx1Label : UserControl
  {
    /// <summary>
    /// Defaults to null, whereas the other two properties default to an empty string, so an unset
    /// color reads as null.
    /// </summary>
    public static readonly DependencyProperty ChannelColorProperty =
      DependencyProperty.Register("ChannelColor", typeof(string), typeof(GraphAx1Label), new PropertyMetadata(null));

    public static readonly DependencyProperty DescriptionProperty =
      DependencyProperty.Register("Description", typeof (string), typeof (GraphAx1Label),
                                  new PropertyMetadata(string.Empty));

    public static readonly DependencyProperty UnitDescriptionProperty =
      DependencyProperty.Register("UnitDescription", typeof (string), typeof (GraphAx1Label),
                                  new PropertyMetadata(string.Empty));

    public GraphAx1Label()
    {
      // Loads the control's XAML-defined content and must run before any named element in it is
      // used.
      InitializeComponent();
    }

    public string ChannelColor
    {
      // These wrappers only read and write the dependency property store, so a value set by
      // binding or style is the value they return.
      get { return (string)GetValue(ChannelColorProperty); }
      set { SetValue(ChannelColorProperty, value); }
    }

    public string Description
    {
      get { return (string) GetValue(DescriptionProperty); }
      set { SetValue(DescriptionProperty, value); }
    }

    public string UnitDescription
    {
      get { return (string) GetValue(UnitDescriptionProperty); }
      set { SetValue(UnitDescriptionProperty, value); }
    }
  }
}
