/*
 * Exposes a GroupLabelText string as a dependency property, so hosts can bind, style or animate
 * the caption. The CLR property only wraps GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlGroupLabel.xaml
    /// </summary>
    public partial class UserControlGroupLabel : UserControl
    {
        #region Dependency Properties

        /// <summary>
        /// Registered with an explicit null default, so the text is null until a host sets or binds
        /// it.
        /// </summary>
        public static readonly DependencyProperty GroupLabelTextProperty = DependencyProperty.Register("GroupLabelText", typeof(string), typeof(UserControlGroupLabel), new UIPropertyMetadata(null));

        #endregion

        public UserControlGroupLabel()
        {
            // Loads the markup; this must run before any named element from it is touched.
            this.InitializeComponent();
        }

        #region Properties
        public string GroupLabelText
        {
            get
            {
                return (string)GetValue(GroupLabelTextProperty);
            }
            set
            {
                SetValue(GroupLabelTextProperty, value);
            }
        }
        #endregion
    }
}
