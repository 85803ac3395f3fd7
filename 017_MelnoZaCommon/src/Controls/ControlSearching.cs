/*
 * Finds child controls of a given control type under a parent by walking the parent's Controls
 * collections depth first. Results are added in pre-order, so a control always comes before its
 * own children. The parent itself is never tested. A caller can limit the walk to direct children,
 * require an exact type match, and cap how many results to collect. The single-result helper is
 * the list search with a cap of 1.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace MelnoZa.Common.Controls
{
    public static class ControlSearching
    {
        /// <summary>
        /// Inherited is only another name for MatchExactAndInherited; both accept T and its
        /// subclasses.
        /// </summary>
        public enum TypeMatching
        {
            MatchExactTypeOnly,
            MatchExactAndInherited,
            Inherited = MatchExactAndInherited
        }

        public enum SearchDepth
        {
            ImmediateChildControls,
            Recursive
        }

        /// <summary>
        /// An empty list is returned when nothing matches or maxListSize is 0; null means no cap.
        /// </summary>
        public static List<T> FindChildControlsOfType<T>(
            Control parentControl,
            SearchDepth searchDepth = SearchDepth.Recursive,
            TypeMatching typeMatching = TypeMatching.MatchExactAndInherited,
            int? maxListSize = null)
            where T : Control
        {
            var list = new List<T>();
            RecursiveSearchForControlsOfType(parentControl, searchDepth, typeMatching, maxListSize, list);
            return list;
        }

        public static T FindChildControlOfType<T>(
            Control parentControl,
            SearchDepth searchDepth = SearchDepth.Recursive,
            TypeMatching typeMatching = TypeMatching.MatchExactAndInherited)
            where T : Control
        {
            // A cap of 1 ends the walk as soon as the first match in depth-first pre-order is
            // found.
            List<T> list = FindChildControlsOfType<T>(
                        parentControl, searchDepth, typeMatching, 1);

            if (list.Count == 0)
                return null;

            return list[0];
        }

        /// <summary>
        /// Appends matches to the shared list in place, so one list collects results across every
        /// recursion level.
        /// </summary>
        private static void RecursiveSearchForControlsOfType<T>(
            Control checkThisControl,
            SearchDepth searchDepth,
            TypeMatching typeMatching,
            int? maxListSize,
            List<T> list)
            where T : Control
        {
            foreach (Control childControl in checkThisControl.Controls)
            {
                //
                // Stop searching if the user-provided maxListSize would be exceeded.
                //
                if (maxListSize != null)
                {
                    // Checked before every child and again at each recursion level, so the list
                    // never grows past the cap once it is reached.
                    if (list.Count >= maxListSize)
                        return;
                }

                // 
                // Check for the type of match that is required for this call.
                // 
                bool typeMatchFound = false;
                System.Type typeToMatch = typeof(T);

                // An exact runtime-type match is accepted under either matching mode.
                if (childControl.GetType() == typeToMatch)
                {
                    typeMatchFound = true;
                }
                else if (typeMatching == TypeMatching.MatchExactAndInherited)
                {
                    // IsSubclassOf is false for the type itself, which is why the exact check
                    // above has to come first.
                    if (childControl.GetType().IsSubclassOf(typeToMatch))
                        typeMatchFound = true;
                }

                // 
                // If a match is found, add it to the provided list.
                // 
                if (typeMatchFound)
                {
                    list.Add((T)childControl);
                }

                // 
                // If searchDepth is set to Recursive, search through all
                // subchilds for matches. Any found matches are added to the
                // provided list.
                // 
                if (searchDepth == SearchDepth.Recursive)
                {
                    // Descends into every child whether or not the child matched, so matches
                    // nested inside other matches are found too.
                    RecursiveSearchForControlsOfType(childControl, searchDepth, typeMatching, maxListSize, list);
                }
            }
        }
    }
}
