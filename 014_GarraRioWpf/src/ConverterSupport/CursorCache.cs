/*
 * Loads a fixed set of custom cursors once, in the static constructor, from resources embedded in
 * this assembly, and hands them out through static properties. Each name becomes a manifest
 * resource name by being wrapped in a common prefix and suffix. The resulting cursor is stored in
 * a dictionary under the bare name.
 */
namespace ConverterSupport
{
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Input;

    internal static class CursorCache
    {
        private const string HandOpenName = "HandOpen";

        private const string HandClosedName = "HandClosed";

        private const string HorizontalSplitName = "HSplit";

        private const string VerticalSplitName = "VSplit";

        /// <summary>
        /// Only the static constructor fills this, and the properties read it without locking,
        /// relying on the runtime to run the static constructor once before first use.
        /// </summary>
        private static readonly Dictionary<string, Cursor> cursors;

        static CursorCache()
        {
            string[] resourceNames = new string[IntLookup.bqw(5)];
            resourceNames[IntLookup.bqw(1)] = StringVault.GetString(59420);
            resourceNames[IntLookup.bqw(0)] = StringVault.GetString(59397);
            resourceNames[IntLookup.bqw(3)] = StringVault.GetString(59504);
            resourceNames[IntLookup.bqw(2)] = StringVault.GetString(61375);
            CursorCache.cursors = new Dictionary<string, Cursor>();
            string[] names = resourceNames;
            int index = IntLookup.bqw(1);
            while (index < names.Length)
            {
                string name = names[index];
                Stream stream = typeof(CursorCache).Assembly.GetManifestResourceStream(string.Concat(StringVault.GetString(61350), name, StringVault.GetString(61313)));
                if (stream == null)
                {
                    // A missing resource aborts the static constructor, so every later access to
                    // this class throws TypeInitializationException instead of returning a partial
                    // cache.
                    throw new System.ApplicationException(StringVault.GetString(61322));
                }

                Cursor cursor = new Cursor(stream, IntLookup.bqw(0) != 0);
                // The indexer overwrites an entry whose name repeats, instead of throwing as Add
                // would.
                CursorCache.cursors[name] = cursor;
                index += IntLookup.bqw(0);
            }
        }

        /// <summary>
        /// Asking for a key that the loop did not store throws KeyNotFoundException.
        /// </summary>
        public static Cursor HandOpenCursor => CursorCache.cursors[StringVault.GetString(61435)];

        public static Cursor HandClosedCursor => CursorCache.cursors[StringVault.GetString(61408)];

        public static Cursor HorizontalSplitCursor => CursorCache.cursors[StringVault.GetString(61423)];

        public static Cursor VerticalSplitCursor => CursorCache.cursors[StringVault.GetString(61386)];
    }
}
