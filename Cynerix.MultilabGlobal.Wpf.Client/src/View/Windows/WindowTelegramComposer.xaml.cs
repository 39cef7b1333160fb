/*
 * Lets the user build a telegram definition by drag and drop. Blocks dragged from ListBoxBlocks
 * are added to ListBoxDefinition as new instances, blocks dragged within ListBoxDefinition are
 * reordered, and blocks dropped on the delete button are removed. Drags start in the
 * PreviewMouseLeftButtonDown handlers, which wrap the block in a DataObject under the format
 * "TelegramBlockBase" and call DragDrop.DoDragDrop. The drop handlers read the block back and edit
 * ViewModel.Model.TelegramDefinitionBlocks, using indices taken from ListBoxDefinition.Items, so
 * both lists must keep the same order. The effect passed at drag start picks the edit: Copy from
 * the palette, Move from the definition list.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Cynerix.MultilabGlobal.Telegrams;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Windows
{
    public partial class WindowTelegramComposer : WindowBase
    {

        #region Private, protected

        #region Properties

        /// <summary>
        /// Set only by the parameterised constructor; every drop handler reaches the block
        /// collection and HasChanges through it.
        /// </summary>
        private Wpf.Client.ViewModel.ViewModelTelegramComposer ViewModel { get; set; }

        #endregion

        #region Fields

        /// <summary>
        /// Scratch state shared by the drag and drop handlers. Each handler assigns a field before
        /// reading it, and DoDragDrop runs the drop handlers before it returns, so values set at
        /// drag start are overwritten during the drop.
        /// </summary>
        private ListBoxItem _listBoxItem;
        private ListBox _listBox;
        private Style _listBoxDefinitionItemContainerStyle;
        private DataObject _dataObjectToDrop;
        private TelegramBlockBase _telegramBlockToDrop;
        private TelegramBlockBase _telegramBlockTarget;
        private Type _type;
        private int _targetIndex;
        private int _dropIndex;

        #endregion


        #region Constructors


        #endregion


        #region Methods

        /// <summary>
        /// Makes every definition-list item a drag source and a drop target, so a block dropped on
        /// an existing block is placed relative to that block rather than at the end. It replaces
        /// any ItemContainerStyle the list already has, and it needs ListBoxDefinition, so it can
        /// only run after InitializeComponent.
        /// </summary>
        private void CreateListBoxDefinitionStyle(ListBox listbox)
        {
            _listBoxDefinitionItemContainerStyle = new Style(typeof(ListBoxItem));

            // Allow the ListBox items to be drop targets
            _listBoxDefinitionItemContainerStyle.Setters.Add(new Setter(UIElement.AllowDropProperty, true));

            // Watch for mouse down events on each ListBox item
            _listBoxDefinitionItemContainerStyle.Setters.Add(new EventSetter(UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(ListBoxItem_PreviewMouseLeftButtonDown)));

            // Watch for drop events on each ListBox item
            _listBoxDefinitionItemContainerStyle.Setters.Add(new EventSetter(UIElement.DropEvent, new DragEventHandler(ListBoxItem_Drop)));

            listbox.ItemContainerStyle = _listBoxDefinitionItemContainerStyle;
        }

        #endregion


        #region Eventhandling

        /// <summary>
        /// Starts a Copy drag from the blocks palette. FindAncestor climbs from the clicked visual,
        /// such as text inside the item template, to its ListBoxItem; a click on empty space gives
        /// null and starts nothing. The hard cast requires every palette item to be a
        /// TelegramBlockBase.
        /// </summary>
        private void ListBoxBlocks_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _listBox = sender as ListBox;
            _listBoxItem = FindAncestor<ListBoxItem>((DependencyObject)e.OriginalSource);

            if (_listBoxItem != null)
            {
                _telegramBlockToDrop = (TelegramBlockBase)_listBox.ItemContainerGenerator.ItemFromContainer(_listBoxItem);

                // Create a data object to embed in the drop event
                _dataObjectToDrop = new DataObject("TelegramBlockBase", _telegramBlockToDrop);

                // Initialize the drag & drop operation
                DragDrop.DoDragDrop(_listBoxItem, _dataObjectToDrop, DragDropEffects.Copy);
            }

            // Keeps the click unhandled so later handlers, including the ListBox's own selection
            // handling, still receive it.
            e.Handled = false;
        }

        /// <summary>
        /// Starts a Move drag within the definition list. Unlike the palette handler it uses as, so
        /// an item that is not a TelegramBlockBase starts no drag.
        /// </summary>
        private void ListBoxDefinition_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _listBox = sender as ListBox;
            _listBoxItem = FindAncestor<ListBoxItem>((DependencyObject)e.OriginalSource);

            if (_listBoxItem != null)
            {
                _telegramBlockToDrop = _listBox.ItemContainerGenerator.ItemFromContainer(_listBoxItem) as TelegramBlockBase;

                // Create a data object to embed in the drop event
                if (_telegramBlockToDrop != null)
                {
                    _dataObjectToDrop = new DataObject("TelegramBlockBase", _telegramBlockToDrop);

                    // Initialize the drag & drop operation
                    DragDrop.DoDragDrop(_listBoxItem, _dataObjectToDrop, DragDropEffects.Move);
                }
            }
        }

        /// <summary>
        /// Runs for each definition item through the container style. It passes the item's
        /// DataContext itself as the drag data instead of wrapping it under the "TelegramBlockBase"
        /// format.
        /// </summary>
        private void ListBoxItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is ListBoxItem)
            {
                _listBoxItem = sender as ListBoxItem;

                // Initialize the drag & drop operation
                DragDrop.DoDragDrop(_listBoxItem, _listBoxItem.DataContext, DragDropEffects.Move);
            }
        }

        /// <summary>
        /// Handles a drop on an existing definition block. Move reorders: with blocks A, B, C,
        /// dragging A onto C gives indices 0 and 2, so Move(0, 2). Copy builds a fresh block of the
        /// dragged block's runtime type through its parameterless constructor, so none of the
        /// dragged block's values carry over. Insert then places it at the target's index, ahead of
        /// the target.
        /// </summary>
        private void ListBoxItem_Drop(object sender, DragEventArgs e)
        {
            if (!e.Handled)
            {
                if (e.Effects == DragDropEffects.Move)
                {
                    _telegramBlockToDrop = (TelegramBlockBase)e.Data.GetData("TelegramBlockBase");

                    _telegramBlockTarget = (sender as ListBoxItem).DataContext as TelegramBlockBase;

                    if (_telegramBlockToDrop != null && _telegramBlockTarget != null)
                    {
                        _dropIndex = ListBoxDefinition.Items.IndexOf(_telegramBlockToDrop);
                        _targetIndex = ListBoxDefinition.Items.IndexOf(_telegramBlockTarget);
                        ViewModel.Model.TelegramDefinitionBlocks.Move(_dropIndex, _targetIndex);
                    }
                }
                if (e.Effects == DragDropEffects.Copy)
                {
                    _telegramBlockTarget = (sender as ListBoxItem).DataContext as TelegramBlockBase;

                    _telegramBlockToDrop = (TelegramBlockBase)e.Data.GetData("TelegramBlockBase");
                    _type = (_telegramBlockToDrop).GetType();
                    _telegramBlockToDrop = (TelegramBlockBase)(Activator.CreateInstance(_type));

                    _targetIndex = ListBoxDefinition.Items.IndexOf(_telegramBlockTarget);
                    ViewModel.Model.TelegramDefinitionBlocks.Insert(_targetIndex, _telegramBlockToDrop);
                }

                // HasChanges is recomputed after every unhandled item drop, including one that
                // matched neither Move nor Copy.
                ViewModel.Model.HasChanges = ViewModel.TelegramHasChanges(e.Data);

                // Marks the drop handled so ListBoxDefinition_Drop, which skips handled events,
                // leaves this drop alone as it bubbles up.
                e.Handled = true;

                ListBoxBlocks.Focus();
                ListBoxDefinition.Focus();
            }
        }

        /// <summary>
        /// Handles drops on the definition list that the item handler left unhandled, such as drops
        /// below the last item. A palette drag, checked through AllowedEffects and the presence of
        /// the format, appends a new block of the dragged type. A Move sends the dragged block to
        /// the last position, for example Move(0, 2) for the first of three blocks.
        /// </summary>
        private void ListBoxDefinition_Drop(object sender, DragEventArgs e)
        {
            if (!e.Handled)
            {
                if (e.AllowedEffects == DragDropEffects.Copy && e.Data.GetDataPresent("TelegramBlockBase"))
                {
                    _telegramBlockToDrop = (TelegramBlockBase)e.Data.GetData("TelegramBlockBase");
                    _type = (_telegramBlockToDrop).GetType();
                    _telegramBlockToDrop = (TelegramBlockBase)(Activator.CreateInstance(_type));

                    ViewModel.Model.TelegramDefinitionBlocks.Add(_telegramBlockToDrop);
                }

                if (e.Effects == DragDropEffects.Move)
                {
                    _telegramBlockToDrop = (TelegramBlockBase)e.Data.GetData("TelegramBlockBase");

                    if (_telegramBlockToDrop != null)
                    {
                        _dropIndex = ListBoxDefinition.Items.IndexOf(_telegramBlockToDrop);
                        ViewModel.Model.TelegramDefinitionBlocks.Move(_dropIndex, ViewModel.Model.TelegramDefinitionBlocks.Count - 1);
                    }
                }

                ListBoxBlocks.Focus();
                (sender as ListBox).Focus();

                ViewModel.Model.HasChanges = ViewModel.TelegramHasChanges(e.Data);
            }
        }

        /// <summary>
        /// Deletes a block dragged from the definition list onto the button. A Copy drag from the
        /// palette changes nothing, but it is still marked handled.
        /// </summary>
        private void ButtonDelete_Drop(object sender, DragEventArgs e)
        {
            if (!e.Handled)
            {
                if (e.Effects == DragDropEffects.Move)
                {
                    _telegramBlockToDrop = (TelegramBlockBase)e.Data.GetData("TelegramBlockBase");

                    if (_telegramBlockToDrop != null)
                    {
                        _dropIndex = ListBoxDefinition.Items.IndexOf(_telegramBlockToDrop);
                        ViewModel.Model.TelegramDefinitionBlocks.RemoveAt(_dropIndex);
                    }
                }

                e.Handled = true;

                (sender as Button).Focus();
                ListBoxDefinition.Focus();
            }
        }

        #endregion


        #region Helpers

        /// <summary>
        /// Walks up the visual tree from current. It returns current itself if it is already a T,
        /// otherwise the nearest T ancestor, or null once it passes the root.
        /// </summary>
        private static T FindAncestor<T>(DependencyObject current) where T : DependencyObject
        {
            do
            {
                if (current is T)
                {
                    return (T)current;
                }
                current = VisualTreeHelper.GetParent(current);
            }
            while (current != null);

            return null;
        }

        #endregion

        #endregion


        #region Public

        #region Constructors

        /// <summary>
        /// Only builds the XAML content; ViewModel and the item style stay unset.
        /// </summary>
        public WindowTelegramComposer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the named controls exist before the view
        /// model and the item style are attached.
        /// </summary>
        public WindowTelegramComposer(MultilabGlobal.Service.General.DataEntities.Telegram telegram, MultilabGlobal.Service.General.DataEntities.SettingsDetails details, bool editMode = false)
            : this()
        {
            this.ViewModel = new ViewModel.ViewModelTelegramComposer(telegram, details, editMode);
            this.DataContext = this.ViewModel;

            // The view model's Closed result becomes DialogResult only while none is set, so the
            // first result wins. Assigning DialogResult closes a window shown with ShowDialog.
            this.ViewModel.Closed += (r) => { if (DialogResult == null) DialogResult = r; };

            // Must follow InitializeComponent, which the this() chaining guarantees, because it
            // sets the style on ListBoxDefinition.
            CreateListBoxDefinitionStyle(ListBoxDefinition);
        }

        #endregion

        #endregion
    }
}
