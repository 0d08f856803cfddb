using System.Windows;
using System.Windows.Media;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Searches of the visual tree, usable as extension methods on any element.
    /// </summary>
    public static class VisualTreeHelperExtender
    {
        /// <summary>
        /// The first descendant of type T, searched depth-first; null if there is none.
        /// </summary>
        public static T FindVisualChildOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            if (element == null)
                return null;
            int count = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                T found = child as T ?? FindVisualChildOfType<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// The nearest ancestor of type T; null if there is none.
        /// </summary>
        public static T FindVisualParentOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            DependencyObject parent = element == null ? null : VisualTreeHelper.GetParent(element);
            while (parent != null)
            {
                T found = parent as T;
                if (found != null)
                    return found;
                parent = VisualTreeHelper.GetParent(parent);
            }
            return null;
        }
    }
}
