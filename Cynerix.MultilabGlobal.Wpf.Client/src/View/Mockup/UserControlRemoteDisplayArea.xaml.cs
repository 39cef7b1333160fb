/*
 * Declares a user control whose inputs are all dependency properties: an area item, add and delete
 * commands, a view over the items, and lists of selectable display values and colors. Each
 * defaults to null, so the control shows nothing from them until a parent sets or binds values.
 * The wrappers only forward to GetValue and SetValue. Bindings and styles write through the
 * dependency property system rather than through the wrappers, so logic added to a setter would be
 * skipped for those values.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using System.Collections.Generic;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using System.ComponentModel;
using System.Windows.Controls.Primitives;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    /// <summary>
    /// Interaktionslogik für UserControlRemoteDisplayArea.xaml
    /// </summary>
    public partial class UserControlRemoteDisplayArea : UserControl
    {

        #region Dependency Properties

        /// <summary>
        /// The registered name matches the wrapper property, which lets XAML bindings find it;
        /// assigning a value that is not an AreaItem through SetValue throws.
        /// </summary>
        public static readonly DependencyProperty AreaItemProperty =
            DependencyProperty.Register("AreaItem", typeof(AreaItem), typeof(UserControlRemoteDisplayArea), new PropertyMetadata(null));

        public AreaItem AreaItem
        {
            get
            {
                return (AreaItem)GetValue(AreaItemProperty);
            }
            set
            {
                SetValue(AreaItemProperty, value);
            }
        }

        /// <summary>
        /// The control creates no commands itself, so add and delete come from whoever sets or
        /// binds these two properties.
        /// </summary>
        public static readonly DependencyProperty AddCommandProperty =
            DependencyProperty.Register("AddCommand", typeof(ICommand), typeof(UserControlRemoteDisplayArea), new PropertyMetadata(null));

        public ICommand AddCommand
        {
            get
            {
                return (ICommand)GetValue(AddCommandProperty);
            }
            set
            {
                SetValue(AddCommandProperty, value);
            }
        }

        public static readonly DependencyProperty DeleteCommandProperty =
            DependencyProperty.Register("DeleteCommand", typeof(ICommand), typeof(UserControlRemoteDisplayArea), new PropertyMetadata(null));

        public ICommand DeleteCommand
        {
            get
            {
                return (ICommand)GetValue(DeleteCommandProperty);
            }
            set
            {
                SetValue(DeleteCommandProperty, value);
            }
        }

        /// <summary>
        /// Typed as ICollectionView rather than a list, so the bound view brings along the current
        /// item, sorting, filtering and grouping set by its provider.
        /// </summary>
        public static readonly DependencyProperty CollectionItemsProperty =
            DependencyProperty.Register("CollectionItems", typeof(ICollectionView), typeof(UserControlRemoteDisplayArea), new PropertyMetadata(null));

        public ICollectionView CollectionItems
        {
            get
            {
                return (ICollectionView)GetValue(CollectionItemsProperty);
            }
            set
            {
                SetValue(CollectionItemsProperty, value);
            }
        }

        /// <summary>
        /// A plain List raises no change notifications, so items added to or removed from it later
        /// are not seen by bindings until a new list is assigned.
        /// </summary>
        public static readonly DependencyProperty AvailableDisplayValuesProperty =
            DependencyProperty.Register("AvailableDisplayValues", typeof(List<DisplayVariableType>), typeof(UserControlRemoteDisplayArea), new PropertyMetadata(null));

        public List<DisplayVariableType> AvailableDisplayValues
        {
            get
            {
                return (List<DisplayVariableType>)GetValue(AvailableDisplayValuesProperty);
            }
            set
            {
                SetValue(AvailableDisplayValuesProperty, value);
            }
        }

        /// <summary>
        /// Same name and element type as the color picker's AvailableColors, so one list of color
        /// items can be handed to both controls.
        /// </summary>
        public static readonly DependencyProperty AvailableColorsProperty =
            DependencyProperty.Register("AvailableColors", typeof(List<RemoteDisplayColorItem>), typeof(UserControlRemoteDisplayArea), new PropertyMetadata(null));

        public List<RemoteDisplayColorItem> AvailableColors
        {
            get
            {
                return (List<RemoteDisplayColorItem>)GetValue(AvailableColorsProperty);
            }
            set
            {
                SetValue(AvailableColorsProperty, value);
            }
        }
        #endregion

        /// <summary>
        /// Loads the XAML-defined children; the dependency properties keep their null defaults
        /// until they are set.
        /// </summary>
        public UserControlRemoteDisplayArea()
        {
            InitializeComponent();
        }
    }
}
