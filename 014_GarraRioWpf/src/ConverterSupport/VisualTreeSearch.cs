/*
 * Searches the WPF visual tree through VisualTreeHelper: upward for ancestors and the enclosing
 * Window, and downward for descendants. Every search starts at the given element's parent or
 * children, so the element itself is never a result. The downward searches are depth-first and
 * pre-order. CollectDescendants, FindFirstDescendant and GetDescendantsOfType run on
 * TraverseDescendants, whose visitor returns false to stop the whole walk. The single-result
 * searches by name and by type recurse on their own and stop at the first match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace ConverterSupport
{
    internal sealed class VisualTreeSearch
    {
        public static T FindAncestor<T>(DependencyObject element) where T : DependencyObject
        {
            element = VisualTreeHelper.GetParent(element);
            while (element != null)
            {
                if (element is T)
                {
                    return (T)element;
                }
                element = VisualTreeHelper.GetParent(element);
            }

            return null;
        }
        /// <summary>
        /// Like the overload above, but a match must also be a FrameworkElement whose Name equals
        /// name; T instances that are not FrameworkElements are passed over. Returns null once the
        /// walk goes past the top of the tree.
        /// </summary>
        public static T FindAncestor<T>(DependencyObject element, string name) where T : DependencyObject
        {
            while (element != null)
            {
                element = VisualTreeHelper.GetParent(element);
                var frameworkElement = element as FrameworkElement;

                if (element is T)
                {
                    if (frameworkElement != null)
                    {
                        if (frameworkElement.Name == name)
                        {
                            return (T)element;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns false exactly when the visitor stopped the walk. That false passes up through
        /// every recursive level, so no later siblings are visited. Each child is visited before
        /// its own children.
        /// </summary>
        public static bool TraverseDescendants(DependencyObject root, bool recursive, Func<DependencyObject, bool> visitor)
        {
            var count = VisualTreeHelper.GetChildrenCount(root);
            for (int index = 0; index < count; index++)
            {
                var child = VisualTreeHelper.GetChild(root, index);

                //if recursion should stop. then return false
                if (visitor(child) == false)
                    return false;

                if (recursive == true)
                {
                    //if recursion should stop. then return false
                    if (TraverseDescendants(child, true, visitor) == false) return false;
                }
            }

            return true;
        }
        public static Window FindParentWindow(DependencyObject element)
        {
            var parent = VisualTreeHelper.GetParent(element);
            if (parent == null) return null;

            var window = parent as Window;
            if (window != null)
            {
                return window;
            }

            // Climbs one parent per call and returns null when the top of the tree holds no
            // Window.
            return FindParentWindow(parent);
        }

        public static DependencyObject[] CollectDescendants(DependencyObject root, bool recursive, Func<DependencyObject, bool> predicate)
        {
            // This first instance only fixes the anonymous type; the one assigned next carries the
            // real predicate and list that the local function reads.
            var collector = new
            {
                Predicate = (Func<DependencyObject, bool>)null,
                Results = (List<DependencyObject>)null
            };
            collector = new
            {
                Predicate = predicate,
                Results = new List<DependencyObject>()
            };
            TraverseDescendants(root, recursive, CollectIfMatch);

            return collector.Results.ToArray();

            bool CollectIfMatch(DependencyObject node)
            {
                if (collector.Predicate(node) == true)
                {
                    collector.Results.Add(node);
                }
                // Always continuing means the whole tree is visited and every match is kept, in
                // pre-order.
                return true;
            }
        }
        public static DependencyObject FindFirstDescendant(DependencyObject root, bool recursive, Func<DependencyObject, bool> predicate)
        {
            var finder = new
            {
                Predicate = (Func<DependencyObject, bool>)null,
                Match = (DependencyObject)null
            };
            finder = new
            {
                Predicate = predicate,
                Match = (DependencyObject)null
            };
            TraverseDescendants(root, recursive, CaptureFirstMatch);

            return finder.Match;

            bool CaptureFirstMatch(DependencyObject node)
            {
                if ((finder.Match == null) == true && finder.Predicate(node) == true)
                {
                    // Anonymous-type properties are read-only, so the match is stored by replacing
                    // the captured object; the outer method reads that same captured variable
                    // after the walk.
                    finder = new
                    {
                        Predicate = finder.Predicate,
                        Match = node
                    };
                    // Returning false stops TraverseDescendants at once, so the result is the
                    // first match in pre-order, or null if none is found.
                    return false;
                }

                return true;
            }
        }

        public static T[] GetDescendantsOfType<T>(DependencyObject root, bool recursive)
        {
            // T has no constraint here, so the filter is a plain type test and Cast only retypes
            // the nodes that were collected.
            return CollectDescendants(root, recursive, IsOfType).Cast<T>().ToArray();

            bool IsOfType(DependencyObject node)
            {
                return node is T;
            }
        }

        public static T FindDescendantByName<T>(DependencyObject root, string name) where T : DependencyObject
        {
            T result = null;
            int count, index;
            count = VisualTreeHelper.GetChildrenCount(root);
            index = 0;
            for (; index < count; index += 1)
            {
                var child = VisualTreeHelper.GetChild(root, index);

                if (child is T == true)
                {
                    if (child is FrameworkElement element)
                    {
                        if (element.Name == name)
                        {
                            result = (T)child;
                            break;
                        }
                    }
                }
                // A T whose Name differs does not end the search: its subtree is still searched,
                // and a hit there ends the loop through the break below.
                result = FindDescendantByName<T>(child, name);
                if ((result != null) == true) break;
            }
            // Null when nothing below root matches.
            return result;
        }
        public static T FindDescendantOfType<T>(DependencyObject root) where T : DependencyObject
        {
            T result = null;
            int count, index;
            count = VisualTreeHelper.GetChildrenCount(root);
            index = 0;
            for (; index < count; index += 1)
            {
                var child = VisualTreeHelper.GetChild(root, index);

                // The first T in pre-order is returned without looking inside it; a child that
                // does not match is searched all the way down before its next sibling.
                if (child is T)
                {
                    result = (T)child;
                    break;
                }
                else
                {
                    result = FindDescendantOfType<T>(child);
                    if ((result != null) == true) break;
                }
            }
            return result;
        }
        private static void ListDescendantsOfType<T>(DependencyObject root, List<T> results) where T : DependencyObject
        {
            var count = VisualTreeHelper.GetChildrenCount(root);
            var index = 0;
            while (index < count)
            {
                var child = VisualTreeHelper.GetChild(root, index);

                if (child is T)
                {
                    results.Add((T)child);
                }

                // Recursion also goes into matching children, so nested T elements are listed too,
                // each parent before its children.
                ListDescendantsOfType<T>(child, results);
                index += 1;
            }
        }
        public static List<T> ListDescendantsOfType<T>(DependencyObject root) where T : DependencyObject
        {
            // An empty list, never null, is returned when no descendant is of type T.
            var results = new List<T>();
            ListDescendantsOfType(root, results);
            return results;
        }
    }
}
