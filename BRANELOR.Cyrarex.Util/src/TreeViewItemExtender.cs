/*
 * Maintains two attached flags on tree items, IsLastOne and IsRoot, that templates and styles can
 * read. Setting UseExtender to true on a TreeViewItem attaches one extender, stored in
 * _ItemExtender, which listens weakly for the item's Loaded event. On load, the extender
 * subscribes to the parent's ItemContainerGenerator ItemsChanged event, so adding or removing
 * siblings recomputes both flags. Setting UseExtender back to false unsubscribes and drops the
 * stored extender.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace BRANELOR.Cyrarex.Util
{
    public class TreeViewItemExtender : System.Windows.IWeakEventListener
    {
        #region private members
        /// <summary>
        /// Defaults to false; only TreeViewItem targets get an extender, and other elements are
        /// ignored.
        /// </summary>
        public static System.Windows.DependencyProperty UseExtenderProperty = System.Windows.DependencyProperty.RegisterAttached("UseExtender", typeof(bool), typeof(TreeViewItemExtender), new PropertyMetadata(false, OnUseExtenderChanged));
        /// <summary>
        /// The item's reference to its extender is what keeps the extender alive, since the weak
        /// managers do not.
        /// </summary>
        public static System.Windows.DependencyProperty ItemExtenderProperty = System.Windows.DependencyProperty.RegisterAttached("_ItemExtender", typeof(TreeViewItemExtender), typeof(TreeViewItemExtender));

        /// <summary>
        /// The item this instance serves; it becomes null after RemoveEvents.
        /// </summary>
        private System.Windows.Controls.TreeViewItem _item;
        #endregion
        #region public members
        public static bool GetUseExtender(DependencyObject sender)
        {
            return (bool)sender.GetValue(UseExtenderProperty);
        }
        public static void SetUseExtender(DependencyObject sender, bool useExtender)
        {
            sender.SetValue(UseExtenderProperty, useExtender);
        }
        /// <summary>
        /// An extender is created only when none is stored locally, so setting true twice does not
        /// subscribe twice.
        /// </summary>
        private static void OnUseExtenderChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TreeViewItem treeViewItem = sender as TreeViewItem;
            if (treeViewItem != null)
            {
                if ((bool)e.NewValue)
                {
                    if (treeViewItem.ReadLocalValue(TreeViewItemExtender.ItemExtenderProperty) == DependencyProperty.UnsetValue)
                    {
                        TreeViewItemExtender itemExtender = new TreeViewItemExtender(treeViewItem);
                        treeViewItem.SetValue(TreeViewItemExtender.ItemExtenderProperty, itemExtender);
                    }
                }
                else
                {
                    if (treeViewItem.ReadLocalValue(TreeViewItemExtender.ItemExtenderProperty) != DependencyProperty.UnsetValue)
                    {
                        ((TreeViewItemExtender)treeViewItem.ReadLocalValue(TreeViewItemExtender.ItemExtenderProperty)).RemoveEvents();
                        treeViewItem.SetValue(ItemExtenderProperty, DependencyProperty.UnsetValue);
                    }
                }
            }

        }
        #endregion
        #region construction
        /// <summary>
        /// Only Loaded is subscribed here, because the parent ItemsControl is looked up from the
        /// container and is resolved at load time.
        /// </summary>
        public TreeViewItemExtender(TreeViewItem item)
        {
            _item = item;
            WeakEventManagerBase<EventManagers.LoadedManager,TreeViewItem>.AddListener(_item, this);
        }
        #endregion
        #region public attached properties
        /// <summary>
        /// IsLastOne is true when the item's index equals its parent's item count minus one. IsRoot
        /// is true when no TreeViewItem lies above the item in the visual tree.
        /// </summary>
        public static readonly DependencyProperty IsLastOneProperty = DependencyProperty.RegisterAttached("IsLastOne", typeof(bool), typeof(TreeViewItemExtender), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty IsRootProperty = DependencyProperty.RegisterAttached("IsRoot", typeof(bool), typeof(TreeViewItemExtender), new FrameworkPropertyMetadata(false));

        public static bool GetIsLastOne(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsLastOneProperty);
        }

        public static void SetIsLastOne(DependencyObject obj, bool value)
        {
            obj.SetValue(IsLastOneProperty, value);
        }

        public static bool GetIsRoot(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsRootProperty);
        }

        public static void SetIsRoot(DependencyObject obj, bool value)
        {
            obj.SetValue(IsRootProperty, value);
        }
        #endregion
        #region "IWeakEventListener Methods"

        /// <summary>
        /// Returns true only for the two manager types this class registers with.
        /// </summary>
        public bool ReceiveWeakEvent(System.Type managerType, object sender, EventArgs e)
        {
            if(managerType ==typeof(EventManagers.LoadedManager))
            {
                TreeViewItem_Loaded(sender, e as RoutedEventArgs);
                return true;
            }
            else if(managerType ==typeof(EventManagers.ItemsChangedManager))
            {
                TreeViewItem_ItemsChanged(sender, e as ItemsChangedEventArgs);
                return true;
            }
            return false; 
        }

        #endregion

        #region private methods
        /// <summary>
        /// Example: with three items in the parent, the item at index 2 gives 2 == 3 - 1, so
        /// IsLastOne is true, while index 0 gives false.
        /// </summary>
        private void TreeViewItem_Loaded(object sender, RoutedEventArgs args)
        {
            ItemsControl parentItemsControl = ItemsControl.ItemsControlFromItemContainer(_item);
            if (parentItemsControl != null)
            {
                WeakEventManagerBase<EventManagers.ItemsChangedManager, ItemContainerGenerator>.AddListener(parentItemsControl.ItemContainerGenerator, this);
                _item.SetValue(IsLastOneProperty, parentItemsControl.ItemContainerGenerator.IndexFromContainer(_item) == parentItemsControl.Items.Count - 1);
                _item.SetValue(IsRootProperty, TreeViewHelper.AncestorTreeViewItem(_item) == null);
            }
        }

        /// <summary>
        /// Recomputed on sibling changes, so a previous last item becomes false when another item
        /// is appended after it.
        /// </summary>
        private void TreeViewItem_ItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            ItemsControl parentItemsControl = ItemsControl.ItemsControlFromItemContainer(_item);
            if (parentItemsControl != null)
            {
                _item.SetValue(IsLastOneProperty, parentItemsControl.ItemContainerGenerator.IndexFromContainer(_item) == parentItemsControl.Items.Count - 1);
                _item.SetValue(IsRootProperty, TreeViewHelper.AncestorTreeViewItem(_item) == null);
            }
        }

        /// <summary>
        /// Unsubscribes from both sources and clears _item, so a second call does nothing.
        /// </summary>
        private void RemoveEvents()
        {
            if (_item != null)
            {
                WeakEventManagerBase<EventManagers.LoadedManager, TreeViewItem>.RemoveListener(_item, this);
                ItemsControl parentItemsControl = ItemsControl.ItemsControlFromItemContainer(_item);
                if (parentItemsControl != null)
                {
                    if (parentItemsControl.ItemContainerGenerator != null)
                    {
                        WeakEventManagerBase<EventManagers.ItemsChangedManager, ItemContainerGenerator>.RemoveListener(parentItemsControl.ItemContainerGenerator, this);
                    }
                }
                _item = null;
            }
        }
        #endregion

        #region EventManagers

        /// <summary>
        /// Each manager covers one event. It attaches DeliverEvent when listening starts, detaches
        /// it when listening stops, and ignores a null source.
        /// </summary>
        internal static class EventManagers
        {
            /// <summary>
            /// Handle events from the centralized WeakEvent
            /// </summary>
            public sealed class LoadedManager : WeakEventManagerBase<LoadedManager, TreeViewItem>
            {
                protected override void StartListening(TreeViewItem source)
                {
                    if (null != source)
                        source.Loaded += new RoutedEventHandler(DeliverEvent);
                }
                protected override void StopListening( TreeViewItem source )
                {
                    if (null != source)
                        source.Loaded -= new RoutedEventHandler(DeliverEvent);
                }
            }

            public sealed class ItemsChangedManager : WeakEventManagerBase<ItemsChangedManager, ItemContainerGenerator>
            {
                protected override void StartListening(ItemContainerGenerator source)
                {
                    if (null != source)
                        source.ItemsChanged += new ItemsChangedEventHandler(DeliverEvent);
                }
                protected override void StopListening( ItemContainerGenerator source )
                {
                    if (null != source)
                        source.ItemsChanged -= new ItemsChangedEventHandler(DeliverEvent);
                }
            }
        }
    
        #endregion EventManagers
    }
}
