/*
 * Extension methods that search a WPF visual tree depth-first for a descendant by type, by name,
 * or by both. Each one walks the VisualTreeHelper children in index order and searches a child's
 * whole subtree before moving to its next sibling, then returns the first match or null. The
 * name-only search also searches an Expander's Content directly.
 */
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;

namespace Grassland.Infrastructure.Utility
{
    /// <summary>
    /// Provide the help for UI.
    /// </summary>
    public static class UIHelper
    {
        /// <summary>
        /// FindVisualChild Generic.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static T FindVisualChild<T>(this DependencyObject obj)where T:DependencyObject
        {
            // The search is preorder: each child is tested before its descendants. Example: for a
            // root with children [Border containing a TextBox, TextBox], FindVisualChild<TextBox>
            // returns the TextBox inside the Border, because the first child's subtree is searched
            // before the second child.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is T)
                {
                    return (T)child;
                }
                else
                {
                    T childOfChild = FindVisualChild<T>(child);
                    if (childOfChild != null)
                    {
                        return childOfChild;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// FindVisualChild.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="childName"></param>
        /// <returns></returns>
        public static FrameworkElement FindVisualChild(this FrameworkElement parent, string childName)
        {
            if (parent == null)
            {
                return null;
            }

            // The Expander step can set element, and a match from the visual-children loop then
            // replaces it. If the loop finds nothing, the Expander result is returned.
            FrameworkElement element = null;
            int count = VisualTreeHelper.GetChildrenCount(parent);

            if (parent is Expander)
            {
                var content = (parent as Expander).Content;
                FrameworkElement childElement = content as FrameworkElement;

                if (childElement != null && childElement.Name == childName)
                {
                    element = childElement;
                }

                // This runs even when Content itself matched, and a match inside Content takes
                // precedence. A null or non-FrameworkElement Content makes the recursive call
                // return null.
                var findChild = FindVisualChild(childElement, childName);

                if (findChild != null)
                {
                    element = findChild;
                }
            }

            for (int i = 0; i < count; i++)
            {
                DependencyObject visual = VisualTreeHelper.GetChild(parent, i);
                // A child that is not a FrameworkElement becomes null here, and the recursive call
                // returns null for it at once, so its descendants are not searched.
                FrameworkElement view = visual as FrameworkElement;

                if (view != null && view.Name == childName)
                {
                    element = view;
                    break;
                }
                else
                {
                    FrameworkElement child = FindVisualChild(view, childName);

                    if (child != null)
                    {
                        element = child;
                        break;
                    }
                }
            }

            return element;
        }

        /// <summary>
        /// FindVisualChild Generic.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <param name="childName"></param>
        /// <returns></returns>
        public static T FindVisualChild<T>(this DependencyObject parent, string childName) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }

            T result = null;
            int count = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T typedChild = child as T;

                // Children that are not T are descended into here. A T whose name does not match
                // is descended into below, so a named Grid inside another Grid is found.
                if (typedChild == null)
                {
                    result = FindVisualChild<T>(child, childName);
                    if (result != null)
                    {
                        break;
                    }

                    continue;
                }
 
                // With a null or empty name, the first T found is returned, as in the overload
                // without a name. A T that is not a FrameworkElement has no Name and can never
                // match a non-empty name, so it is only descended into.
                if ((!string.IsNullOrEmpty(childName)))
                {
                    FrameworkElement frameworkElement = child as FrameworkElement;
                    if (frameworkElement == null || frameworkElement.Name != childName)
                    {
                        result = FindVisualChild<T>(child, childName);
                        if (result != null)
                        {
                            break;
                        }

                        continue; 
                    }

                    result = (T)child;
                    break;
                }

                result = (T)child;
                break;
            }

            return result;

        }
    }
}
