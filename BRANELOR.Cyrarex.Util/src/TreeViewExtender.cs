/*
 * Adds multi-selection to a WPF TreeView through attached properties. Binding an IList to
 * SelectedItems creates one extender per tree, stored in a private attached property. The extender
 * receives the tree's selection, mouse and key events through weak event managers. Clicks and
 * selection changes, combined with Ctrl or Shift, update both the bound list of model objects and
 * an attached _IsSelected flag on each realized TreeViewItem. Edits made to the list from outside,
 * when it raises CollectionChanged, are mirrored back onto those flags, and an _isUpdating flag
 * stops the extender's own edits from coming back through that path. A cached anchor model drives
 * Shift range selection, and a scroll handler re-marks containers when the tree virtualizes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using BRANELOR.Cyrarex.Util.CommandSystem;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// One instance serves one TreeView; the tree keeps it alive through ExtenderProperty, while
    /// the weak managers do not hold it.
    /// </summary>
    public class TreeViewExtender : System.Windows.IWeakEventListener
    {
        #region public fields

        /// <summary>
        /// Defaults to true; when false, Ctrl and Shift are ignored in the selected-item-changed
        /// path, so each change there replaces the selection.
        /// </summary>
        public static readonly DependencyProperty AllowMultiselectProperty = DependencyProperty.RegisterAttached("AllowMultiselect", 
            typeof (bool), typeof(TreeViewExtender), new FrameworkPropertyMetadata(true));
        
        /// <summary>
        /// The list holds model objects, not containers; assigning an IList attaches an extender,
        /// and assigning null or a non-list value detaches it.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.RegisterAttached("SelectedItems", 
            typeof (IList), typeof (TreeViewExtender), new FrameworkPropertyMetadata(OnSelectedItemsChanged));

        #endregion public fields

        #region private fields

        /// <summary>
        /// The tree this instance serves; RemoveEvents sets it to null, which also makes a second
        /// RemoveEvents call do nothing.
        /// </summary>
        private TreeView treeView;
        /// <summary>
        /// Set around the extender's own edits to the SelectedItems list so CollectionChanged
        /// returns early instead of re-applying flags that were already set.
        /// </summary>
        private bool _isUpdating;
        /// <summary>
        /// Stores the extender on its tree, so a later SelectedItems assignment on the same tree
        /// reuses the same instance rather than subscribing again.
        /// </summary>
        private static DependencyProperty ExtenderProperty =
            DependencyProperty.RegisterAttached("Extender", typeof (TreeViewExtender), typeof (TreeViewExtender));

        /// <summary>
        /// Anchor for Shift range selection: the model last chosen by a plain click, a replace or a
        /// Ctrl toggle.
        /// </summary>
        private static readonly DependencyProperty _RealSelectedValueCacheProperty = DependencyProperty.RegisterAttached("_RealSelectedValueCache", typeof(object), typeof(TreeViewExtender));
        #endregion private fields

        #region static dependency methods

        /// <summary>
        /// The scroll handler is added with handledEventsToo set to true, so ScrollChanged events
        /// that inner elements mark as handled still arrive.
        /// </summary>
        public TreeViewExtender(TreeView tv)
        {
            _isUpdating = false;
            treeView = tv;
            WeakEventManagerBase<EventManagers.SelectedItemChangedManager, TreeView>.AddListener(treeView, this);
            WeakEventManagerBase<EventManagers.MouseLeftButtonDownManager, TreeView>.AddListener(treeView, this);
            WeakEventManagerBase<EventManagers.MouseRightButtonDownManager, TreeView>.AddListener(treeView, this);
            WeakEventManagerBase<EventManagers.PreviewKeyDownManager, TreeView>.AddListener(treeView, this);
            treeView.AddHandler(ScrollViewer.ScrollChangedEvent, GetTreeViewScrollChangedEventHandler(), true);
        }

        /// <summary>
        /// Marks the Multiply key as handled in the preview phase, so the tree's own key handling
        /// never acts on it; every other key passes through.
        /// </summary>
        public void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Multiply:
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Builds a new delegate on each call. Under virtualization, containers that scroll into
        /// view are newly generated and carry no _IsSelected flag, so each scroll re-marks the
        /// container of every selected model that is currently realized.
        /// </summary>
        private ScrollChangedEventHandler GetTreeViewScrollChangedEventHandler()
        {
            return delegate(object sender, ScrollChangedEventArgs args)
                {
                    // Without virtualization, containers persist and keep their flags, so nothing
                    // is re-applied.
                    if ((bool)treeView.GetValue(VirtualizingStackPanel.IsVirtualizingProperty))
                    {
                        var selectedItems = GetSelectedItems(treeView);
                        if (selectedItems == null)
                            return;
                        foreach (var item in selectedItems)
                        {
                            var tvItem = GetTreeViewItemFromModel(treeView, item);
                            if (tvItem != null)
                            {
                                SetIsSelected(tvItem, true);
                            }
                        }
                    }
                };
        }

        public static bool GetAllowMultiselect(DependencyObject obj)
        {
            return (bool)obj.GetValue(AllowMultiselectProperty);
        }

        public static void SetAllowMultiselect(DependencyObject obj, bool value)
        {
            obj.SetValue(AllowMultiselectProperty, value);
        }

        public static IList GetSelectedItems(DependencyObject obj)
        {
            return (IList) obj.GetValue(SelectedItemsProperty);
        }

        public static void SetSelectedItems(DependencyObject obj, IList value)
        {
            obj.SetValue(SelectedItemsProperty, value);
        }

        /// <summary>
        /// Example: binding list A and then list B reuses the same extender, adds its handler to B
        /// and removes it from A. Binding null instead runs RemoveEvents on the stored extender and
        /// clears it.
        /// </summary>
        private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tv = d as TreeView;
            if (tv != null)
            {
                if (e.NewValue is IList)
                {
                    // ReadLocalValue returns UnsetValue when nothing is stored, and the as-cast
                    // turns that into null, which leads to creating a new extender.
                    TreeViewExtender te = tv.ReadLocalValue(ExtenderProperty) as TreeViewExtender;
                    if (te == null)
                    {
                        te = new TreeViewExtender(tv);
                        tv.SetValue(ExtenderProperty, te);
                    }

                    if (e.NewValue is INotifyCollectionChanged)
                        ((INotifyCollectionChanged) e.NewValue).CollectionChanged += te.CollectionChanged;
                    if (e.OldValue is INotifyCollectionChanged)
                        ((INotifyCollectionChanged) e.OldValue).CollectionChanged -= te.CollectionChanged;
                }
                else
                {
                    // Acts only when an extender is stored locally; otherwise a non-list value has
                    // nothing to detach.
                    if (tv.ReadLocalValue(ExtenderProperty) != DependencyProperty.UnsetValue)
                    {
                        ((TreeViewExtender)tv.ReadLocalValue(ExtenderProperty)).RemoveEvents();
                        tv.SetValue(ExtenderProperty, DependencyProperty.UnsetValue);
                    }
                }
            }
        }

        private static object GetRealSelectedValueCache(DependencyObject obj)
        {
            return obj.GetValue(_RealSelectedValueCacheProperty);
        }

        private static void SetRealSelectedValueCache(DependencyObject obj, object value)
        {
            obj.SetValue(_RealSelectedValueCacheProperty, value);
        }

        /// <summary>
        /// Registered under the name "_IsSelected" and separate from TreeViewItem.IsSelected, which
        /// WPF keeps to a single item. The getter is public, but only this class writes the value.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.RegisterAttached("_IsSelected", 
            typeof(bool), typeof(TreeViewExtender), new FrameworkPropertyMetadata(false));

        public static bool GetIsSelected(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsSelectedProperty);
        }

        private static void SetIsSelected(DependencyObject obj, bool value)
        {
            obj.SetValue(IsSelectedProperty, value);
        }
        #endregion static dependency methods

        #region events

        /// <summary>
        /// Applies outside edits to the flags: removed models lose their flag and added models gain
        /// it. Models with no realized container are skipped. A Reset action carries neither
        /// OldItems nor NewItems, so it changes no flags here.
        /// </summary>
        private void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_isUpdating)
                return;

            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    TreeViewItem tvItem = GetTreeViewItemFromModel(treeView, item);
                    if (tvItem != null)
                    {
                        SetIsSelected(tvItem, false);
                    }
                }
            }

            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    TreeViewItem tvItem = GetTreeViewItemFromModel(treeView,item);
                    if (tvItem != null)
                    {
                        SetIsSelected(tvItem, true);
                    }
                }
            }
        }

        /// <summary>
        /// Ctrl is checked before Shift, so holding both toggles the item rather than selecting a
        /// range. Without either key, the old and new models go to ReplaceSelect. The container
        /// lookup returns null for models that are not realized.
        /// </summary>
        private void TreeView_OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            object objectSelected = e.NewValue;
            TreeViewItem item = GetTreeViewItemFromModel(treeView, objectSelected);
            if (GetAllowMultiselect(treeView))
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    AdditionalSelect(item, objectSelected);
                    return;
                }
            }
            if (GetAllowMultiselect(treeView))
            {
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    MutilSelect(item, objectSelected);
                    return;
                }
            }
            object oldItemSelected = e.OldValue;
            TreeViewItem oldItem = GetTreeViewItemFromModel(treeView, oldItemSelected);
            ReplaceSelect(item, objectSelected, oldItem, oldItemSelected);
        }

        /// <summary>
        /// If the clicked item is not natively selected, setting IsSelected raises
        /// SelectedItemChanged, and the selection logic runs there with the current modifier keys.
        /// If it already is, no such event fires, so this branch handles it: Ctrl toggles the item
        /// in the list, a plain click collapses the selection to that one item, and Shift does
        /// nothing.
        /// </summary>
        private void TreeView_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsWithinScrollbar(e.OriginalSource as DependencyObject))
                return;
            TreeViewItem tvi = GetNearestTreeViewItem(treeView, e.GetPosition(treeView));
            if (tvi == null)
                return;
            if (!tvi.IsSelected)
            {
                tvi.IsSelected = true;
                FocusHelper.TryFocus(tvi);
            }
            else
            {
                var items = GetSelectedItems(treeView);
                if (items == null)
                    return;
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    _isUpdating = true;
                    if (GetIsSelected(tvi))
                    {
                        SetIsSelected(tvi, false);
                        items.Remove(GetRealModel(tvi));
                    }
                    else
                    {
                        SetIsSelected(tvi, true);
                        items.Add(GetRealModel(tvi));
                    }
                    _isUpdating = false;
                    return;
                }
                if (!Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.RightShift))
                {
                    ClearSelectedItems();
                    var objectSelected = GetRealModel(tvi);
                    _isUpdating = true;
                    SetIsSelected(tvi, true);
                    items.Add(objectSelected);
                    SetRealSelectedValueCache(treeView, objectSelected);
                    _isUpdating = false;
                    FocusHelper.TryFocus(tvi);
                }
            }
        }

        /// <summary>
        /// Returns early when the item already carries _IsSelected, so right-clicking inside a
        /// multi-selection leaves it intact. Otherwise the item is selected natively, which goes
        /// through the selected-item-changed handling.
        /// </summary>
        private void TreeView_OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsWithinScrollbar(e.OriginalSource as DependencyObject))
                return;
            TreeViewItem tvi = GetNearestTreeViewItem(treeView, e.GetPosition(treeView));
            if (tvi == null)
                return;
            if (GetIsSelected(tvi))  //via right button click, ignore if already selected.
                return;
            if (!tvi.IsSelected)
            {
                tvi.IsSelected = true;
                FocusHelper.TryFocus(tvi);
            }
        }
        #endregion events

        #region "IWeakEventListener Methods"
		
        /// <summary>
        /// Returns true only for the four manager types this class registers with.
        /// </summary>
        public bool ReceiveWeakEvent(System.Type managerType, object sender, EventArgs e)
        {
            if(managerType ==typeof(EventManagers.SelectedItemChangedManager))
            {
                TreeView_OnSelectedItemChanged(sender, e as RoutedPropertyChangedEventArgs<object>);
                return true;
            }
            else if(managerType ==typeof(EventManagers.MouseLeftButtonDownManager))
            {
                TreeView_OnMouseLeftButtonDown(sender, e as MouseButtonEventArgs);
                return true;
            }
            else if(managerType ==typeof(EventManagers.MouseRightButtonDownManager))
            {
                TreeView_OnMouseRightButtonDown(sender, e as MouseButtonEventArgs);
                return true;
            }
            else if (managerType == typeof(EventManagers.PreviewKeyDownManager))
            {
                OnPreviewKeyDown(sender, e as KeyEventArgs);
                return true;
            }
            return false; 
        }

        #endregion

        #region methods

        /// <summary>
        /// ExtenderProperty is cleared before SelectedItems, so the SelectedItems change callback
        /// finds no extender and does not call RemoveEvents again.
        /// </summary>
        private void RemoveEvents()
        {
            if (treeView != null)
            {
                WeakEventManagerBase<EventManagers.SelectedItemChangedManager, TreeView>.RemoveListener(treeView, this);
                WeakEventManagerBase<EventManagers.MouseLeftButtonDownManager, TreeView>.RemoveListener(treeView, this);
                WeakEventManagerBase<EventManagers.MouseRightButtonDownManager, TreeView>.RemoveListener(treeView, this);
                WeakEventManagerBase<EventManagers.PreviewKeyDownManager, TreeView>.RemoveListener(treeView, this);
                treeView.RemoveHandler(ScrollViewer.ScrollChangedEvent, GetTreeViewScrollChangedEventHandler());
                treeView.SetValue(ExtenderProperty, DependencyProperty.UnsetValue);
                treeView.SetValue(SelectedItemsProperty, DependencyProperty.UnsetValue);
                treeView.SetValue(_RealSelectedValueCacheProperty, DependencyProperty.UnsetValue);
                _isUpdating = false;
                treeView = null;
            }
        }

        // Helper to search up the VisualTree
        private bool IsWithinScrollbar(DependencyObject source)
        {
            // Walks up the visual parent for Visual or Visual3D elements and the logical parent
            // otherwise, because content elements such as text runs have no visual parent. The
            // walk stops at the TreeView.
            if (source == null)
                return false;
            if (source is ScrollBar)
                return true;
            if (source is TreeView)
                return false;

            return IsWithinScrollbar(source is Visual || source is System.Windows.Media.Media3D.Visual3D
                ? VisualTreeHelper.GetParent(source)
                : LogicalTreeHelper.GetParent(source));
        }

        /// <summary>
        /// Searches depth-first and returns the deepest container whose vertical span, measured
        /// from its top by DesiredSize.Height, contains the point. Only Y is tested, so a click
        /// anywhere across a row counts. An expanded item's height includes its children, so a
        /// click on a child header goes through the parent's span into the child. The child has no
        /// matching descendants and returns itself. At the TreeView level, `as TreeViewItem` yields
        /// null when no item matches.
        /// </summary>
        private TreeViewItem GetNearestTreeViewItem(ItemsControl container, Point position)
        {
            if (container != null)
            {
                Point point = treeView.TranslatePoint(position, container);
                if (point.Y > 0 && point.Y < container.DesiredSize.Height)
                {
                    foreach (var childItem in container.Items)
                    {
                        TreeViewItem resultContainer = GetNearestTreeViewItem(container.ItemContainerGenerator.ContainerFromItem(childItem) as ItemsControl, position);
                        if (resultContainer != null)
                        {
                            return resultContainer;
                        }
                    }
                    return container as TreeViewItem;
                }
            }
            return null;
        }

        /// <summary>
        /// Maps a container back to its model through the generator of the nearest ItemsControl
        /// above it, which is either the parent item or the tree.
        /// </summary>
        private object GetRealModel(TreeViewItem item)
        {
            var parent = GetParentItemsControl(item);
            if (parent != null)
            {
                return parent.ItemContainerGenerator.ItemFromContainer(item);
            }
            return null;
        }

        /// <summary>
        /// Checks the container's direct children first and then descends into each realized child.
        /// Models under collapsed or virtualized parents have no containers, so the result is null.
        /// </summary>
        private TreeViewItem GetTreeViewItemFromModel(ItemsControl container, object model)
        {
            if (container != null)
            {
                if (container.HasItems && (model != null))
                {
                    TreeViewItem tvi = container.ItemContainerGenerator.ContainerFromItem(model) as TreeViewItem;
                    if (tvi != null)
                    {
                        return tvi;
                    }

                    foreach (var item in container.Items)
                    {
                        tvi = GetTreeViewItemFromModel(container.ItemContainerGenerator.ContainerFromItem(item) as ItemsControl, model);
                        if (tvi != null)
                        {
                           return tvi;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Climbs visual parents and stops at the first ItemsControl found above the item.
        /// </summary>
        private ItemsControl GetParentItemsControl(TreeViewItem item)
        {
            DependencyObject dependencyObject = item;
            while ((dependencyObject as TreeView) == null)
            {
                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
                if (dependencyObject is ItemsControl)
                    return dependencyObject as ItemsControl;
            }
            return null;
        }
        
        /// <summary>
        /// Flags must be cleared before the list is emptied, because afterwards there are no models
        /// left to find containers for. The Clear runs under _isUpdating so its Reset notification
        /// is ignored.
        /// </summary>
        private void ClearSelectedItems()
        {
            var items = GetSelectedItems(treeView);
            if (items == null)
                return;
            foreach (var objectSelected in items)
            {
                var tvItem = GetTreeViewItemFromModel(treeView, objectSelected);
                if (tvItem != null)
                {
                    SetIsSelected(tvItem, false);
                }
            }
            _isUpdating = true;
            items.Clear();
            _isUpdating = false;
        }

        /// <summary>
        /// Returns the models from anchor to toselect in display order, with both ends included.
        /// Equal ends yield a single item. Returns only toselect unless both ends are found.
        /// </summary>
        private List<object> FindItemsBetween(object anchor, object toselect)
        {
            // The check on the next line uses reference equality, since both ends are typed as
            // object.
            List<object> result = new List<object>();
            if (anchor == toselect)
                result.Add(anchor);
            else if (!FindItemsBetween(treeView.Items, anchor, toselect, result))
            {
                result.Clear();
                result.Add(toselect);
            }
            return result;
        }

        // Try and find the two items and what's inbetween them.
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification="Legacy")]
        private bool FindItemsBetween(IEnumerable container, object anchor, object toselect, IList itemsFound)
        {
            // Enumerates the default collection view, so the order follows that view. Whichever
            // end appears first opens the range. Example: A, B (expanded: B1, B2), C with anchor
            // B1 and toselect C gives [B1, B2, C].
            IEnumerator enu = CollectionViewSource.GetDefaultView(container).GetEnumerator();
            while (enu.MoveNext())
            {
                if (itemsFound.Count == 0)
                {
                    if (enu.Current == anchor || enu.Current == toselect)
                        itemsFound.Add(enu.Current);
                }
                else
                { // we are in the range :
                    itemsFound.Add(enu.Current);
                    if (itemsFound.Count > 1)
                    {
                        if (enu.Current == anchor || enu.Current == toselect)
                            return true; // found second extremity, end of search
                    }
                }

                // look in children if current Node is expanded :
                var obj = enu.Current as IContainerItem;
                // Descends only into models that implement IContainerItem and report IsExpanded,
                // so collapsed subtrees are left out of the range.
                if (obj != null && obj.IsExpanded)
                {
                    if (FindItemsBetween(obj.SubItems, anchor, toselect, itemsFound))
                        return true;
                }
            }

            // not found at this level
            return false;
        }

        // Make a simple selecttion
        private void ReplaceSelect(TreeViewItem newItem, object newObjectSelected, TreeViewItem oldItem, object oldObjectSelected)
        {
            // Removes the command values from the previous container, so they end up only on the
            // single selected container.
            if (oldItem != null)
            {
                oldItem.SetValue(CreateCommandBinding.CommandsProperty, null);
                oldItem.SetValue(CreateCommandBinding.CommandProperty, null);
            }
            var items = GetSelectedItems(treeView);
            if (items == null)
                return;
            // The clear runs before the null check, so when the new selection is null (for
            // example, the selected item was removed), the list ends up empty.
            ClearSelectedItems();
            if (newItem == null || newObjectSelected == null)
                return;

            SetIsSelected(newItem, true);

            _isUpdating = true;
            items.Add(newObjectSelected);
            _isUpdating = false;
            SetRealSelectedValueCache(treeView, newObjectSelected);
            // Copies the tree's CreateCommandBinding value onto the new container, using Commands
            // when it is set and Command otherwise.
            if (items.Count == 1)
            {
                var command = treeView.GetValue(CreateCommandBinding.CommandsProperty);

                if(command!=null)
                    newItem.SetValue(CreateCommandBinding.CommandsProperty, command);
                else
                    newItem.SetValue(CreateCommandBinding.CommandsProperty, treeView.GetValue(CreateCommandBinding.CommandProperty));
            }
        }

        // Replace slected items by title items
        private void AdditionalSelect(TreeViewItem newItem, object newObjectSelected)
        {
            // Toggles one model in the list. The anchor moves to this model even when it is being
            // deselected.
            var items = GetSelectedItems(treeView);
            if (items == null)
                return;
            if (newItem == null || newObjectSelected == null)
                return;
            SetRealSelectedValueCache(treeView, newObjectSelected);
            _isUpdating = true;
            if (!GetIsSelected(newItem))
            {
                SetIsSelected(newItem, true);
                items.Add(newObjectSelected);
            }
            else
            {
                SetIsSelected(newItem, false);
                items.Remove(newObjectSelected);
            }
            _isUpdating = false;
        }

        // Select all items between 
        private void MutilSelect(TreeViewItem newItem, object newObjectSelected)
        {
            // The anchor is left unchanged, so repeated Shift clicks pivot on the same model.
            // Example: with anchor B1, Shift on C gives [B1, B2, C], and Shift on A then gives [A,
            // B, B1]. Models that are not realized still enter the list, just without a flag.
            var items = GetSelectedItems(treeView);
            if (items == null)
                return;
            ClearSelectedItems();
            if (newItem == null || newObjectSelected == null)
                return;
            object oldObjectSelected = GetRealSelectedValueCache(treeView);
            // With no anchor yet, this behaves like a single selection and sets the anchor.
            if (oldObjectSelected == null)
            {
                SetRealSelectedValueCache(treeView, newObjectSelected);
                SetIsSelected(newItem, true);

                _isUpdating = true;
                items.Add(newObjectSelected);
                _isUpdating = false;

                return;
            }
            _isUpdating = true;

            List<object> modelsToSelect = FindItemsBetween(oldObjectSelected, newObjectSelected);
            foreach (var model in modelsToSelect)
            {
                items.Add(model);
                TreeViewItem tvItem = GetTreeViewItemFromModel(treeView, model);
                if (tvItem != null)
                {
                    SetIsSelected(tvItem, true);
                }
            }

            _isUpdating = false;
        }
        #endregion methods

        

        #region EventManagers

        /// <summary>
        /// Each manager covers one TreeView event. It attaches DeliverEvent when listening starts,
        /// detaches it when listening stops, and ignores a null source.
        /// </summary>
        internal static class EventManagers
        {
            /// <summary>
            /// Handle events from the centralized WeakEvent
            /// </summary>
            public sealed class SelectedItemChangedManager : WeakEventManagerBase<SelectedItemChangedManager, TreeView>
            {
                protected override void StartListening(TreeView source)
                {
                    if (null != source)
                        source.SelectedItemChanged+=DeliverEvent;
                }
                protected override void StopListening(TreeView source)
                {
                    if (null != source)
                        source.SelectedItemChanged-=DeliverEvent;
                }
            }

            public sealed class MouseLeftButtonDownManager : WeakEventManagerBase<MouseLeftButtonDownManager, TreeView>
            {
                protected override void StartListening(TreeView source)
                {
                    if (null != source)
                        source.MouseLeftButtonDown+=DeliverEvent;
                }
                protected override void StopListening(TreeView source)
                {
                    if (null != source)
                        source.MouseLeftButtonDown-=DeliverEvent;
                }
            }

            public sealed class MouseRightButtonDownManager : WeakEventManagerBase<MouseRightButtonDownManager, TreeView>
            {
                protected override void StartListening(TreeView source)
                {
                    if (null != source)
                        source.MouseRightButtonDown += DeliverEvent;
                }
                protected override void StopListening(TreeView source)
                {
                    if (null != source)
                        source.MouseRightButtonDown -= DeliverEvent;
                }
            }

            public sealed class PreviewKeyDownManager : WeakEventManagerBase<PreviewKeyDownManager, TreeView>
            {
                protected override void StartListening(TreeView source)
                {
                    if (null != source)
                        source.PreviewKeyDown += DeliverEvent;
                }
                protected override void StopListening(TreeView source)
                {
                    if (null != source)
                        source.PreviewKeyDown -= DeliverEvent;
                }
            }
        }
    
        #endregion EventManagers
    }
}
