/*
 * Finds parts inside a WPF control's visual tree by depth-first recursion over VisualTreeHelper
 * children. The ListBox and ListView extensions first locate the template's ScrollViewer by type
 * name, then search under it for the first ScrollBar with the requested orientation. Each method
 * swallows exceptions, so a search returns null or default when nothing matches, when the tree
 * isn't built yet, or when any call throws.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace NorleDex.Common
{
    public static class VisualHelp
    {
        /// <summary>
        /// Returns null until the control's template is applied and its visual tree exists, for
        /// example before Loaded.
        /// </summary>
        public static ScrollBar GetVerticalScrollBar(this ListBox view)
        {
            try
            {
                return FindScrollBar(FindVisualChildByName<ScrollViewer>(view, "ScrollViewer"), "ScrollBar", Orientation.Vertical);
            }
            catch
            {
                return null;
            }
        }

        public static ScrollBar GetHorizontalScrollBar(this ListBox view)
        {
            try
            {
                return FindScrollBar(FindVisualChildByName<ScrollViewer>(view, "ScrollViewer"), "ScrollBar", Orientation.Horizontal);
            }
            catch
            {
                return null;
            }
        }

        public static ScrollBar GetVerticalScrollBar(this ListView view)
        {
            try
            {
                return FindScrollBar(FindVisualChildByName<ScrollViewer>(view, "ScrollViewer"), "ScrollBar", Orientation.Vertical);
            }
            catch
            {
                return null;
            }
        }

        public static ScrollBar GetHorizontalScrollBar(this ListView view)
        {
            try
            {
                return FindScrollBar(FindVisualChildByName<ScrollViewer>(view, "ScrollViewer"), "ScrollBar", Orientation.Horizontal);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Matches the last dot-separated segment of the child's runtime type name, not its x:Name,
        /// e.g. System.Windows.Controls.ScrollViewer matches "ScrollViewer". Each child is fully
        /// searched before its next sibling, so the first match in pre-order wins; a match that is
        /// not a T returns null and ends the search.
        /// </summary>
        public static T FindVisualChildByName<T>(DependencyObject parent, string name) where T : DependencyObject
        {
            try
            {
                VisualTreeHelper.GetChildrenCount(parent);
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
                {
                    //获取所有的子类型
                    var child = VisualTreeHelper.GetChild(parent, i);
                    var type = child.GetType().ToString();
                    var array = type.Split('.');
                    if (array[array.Count() - 1] == name)
                    {
                        return child as T;
                    }
                    var childOfChild = FindVisualChildByName<T>(child, name);
                    if (childOfChild != null)
                        return childOfChild;
                }
                return default(T);
            }
            catch
            {
                return default(T);
            }
        }

        /// <summary>
        /// Same depth-first walk, but compares each child's FrameworkElement.Name value, as set by
        /// x:Name, with name using string equality.
        /// </summary>
        public static T FindVisualChildByControlName<T>(DependencyObject parent, string name) where T : DependencyObject
        {
            try
            {
                VisualTreeHelper.GetChildrenCount(parent);
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
                {
                    var child = VisualTreeHelper.GetChild(parent, i);
                    var frameworkElement = child.GetValue(FrameworkElement.NameProperty);
                    if (frameworkElement as string == name)
                    {
                        return child as T;
                    }
                    var childOfChild = FindVisualChildByControlName<T>(child, name);
                    if (childOfChild != null)
                        return childOfChild;
                }
                return default(T);
            }
            catch
            {
                return default(T);
            }
        }

        /// <summary>
        /// A child must match the type-name segment, be a ScrollBar and have the given orientation;
        /// any other child, including a ScrollBar of the other orientation, is still searched
        /// below. A null parent throws inside GetChildrenCount and yields null.
        /// </summary>
        public static ScrollBar FindScrollBar(DependencyObject parent, string name, Orientation type)
        {
            try
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
                {
                    //获取所有的子类型
                    var child = VisualTreeHelper.GetChild(parent, i);
                    var typeList = child.GetType().ToString().Split('.');
                    if (typeList[typeList.Count() - 1] == name)
                    {
                        if (child as ScrollBar != null)
                        {
                            var scrollBar = child as ScrollBar;
                            if (scrollBar.Orientation == type)
                            {
                                return scrollBar;
                            }
                        }
                    }
                    var childOfChild = FindScrollBar(child, name, type);
                    if (childOfChild != null)
                        return childOfChild;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }
    }
}
