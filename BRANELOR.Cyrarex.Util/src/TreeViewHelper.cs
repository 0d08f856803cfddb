using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Visual-tree lookups that stop at the TreeView boundary.
    /// </summary>
    public static class TreeViewHelper
    {
        /// <summary>
        /// The item`s container itme
        /// </summary>
        /// <param name="item"></param>
        /// <returns>if there is no containerItme,return null</returns>
        public static TreeViewItem AncestorTreeViewItem(TreeViewItem item)
        {
            if (item != null)
            {
                return ContainingTreeViewItem(VisualTreeHelper.GetParent(item));
            }
            return null;
        }

        /// <summary>
        /// Get the containing TreeViewItem for an element
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static TreeViewItem ContainingTreeViewItem(DependencyObject element)
        {
            //Climb the VisualTree to find the TreeViewItem
            while (element != null)
            {
                if (element is TreeViewItem)
                {
                    return element as TreeViewItem;
                }

                if (element is TreeView)
                {
                    //Climbed the TreeView Hierarchy..no TreeViewItem found.
                    return null;
                }
                element = VisualTreeHelper.GetParent(element);
            }
            return null;
        }

        /// <summary>
        /// Unlike ContainingTreeViewItem, the climb does not stop early and can go past nested
        /// controls up to the root.
        /// </summary>
        public static TreeView ContainingTreeView(DependencyObject element)
        {
            //Climb the VisualTree to find the TreeView
            while (element != null)
            {
                if (element is TreeView)
                {
                    return element as TreeView;
                }
                element = VisualTreeHelper.GetParent(element);
            }
            return null;
        }

        /// <summary>
        /// Get the ContentPresenter for the Header in this TreeViewItem
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static ContentPresenter HeaderContentPresenter(DependencyObject element)
        {
            //Climb up to the TreeViewItem
            element = ContainingTreeViewItem(element);
            if (element != null)
            {
                //Find the ContentPresenter child
                return FindContentPresenter(element);
            }
            return null;
        }

        //Find the ContentPresenter that matches the Header element
        private static ContentPresenter FindContentPresenter(DependencyObject depObj)
        {
            if (depObj is ContentPresenter)
                return depObj as ContentPresenter;

            // Find the ContentPresenter
            int imax = VisualTreeHelper.GetChildrenCount(depObj);
            for (int i = 0; i < imax; ++i)
            {
                DependencyObject child = FindContentPresenter(VisualTreeHelper.GetChild(depObj, i));
                if ((child is ContentPresenter) && ((child as ContentPresenter).Name == "PART_Header"))
                    return (child as ContentPresenter);
            }
            return null;
        }
    }
}
