/*
 * Looks up an OEM resource string by query, logs a warning on lookup failure, and returns the
 * fallback when nothing resolved.
 */
using Velbebex.Common;
using System;

namespace SysMon
{
    public static class OemInfoExtractor
    {
        #region Methods

        public static object GetInfo(string resourceQuery, string fallback = null)
        {
            object oemInfo = null;

            try
            {
                // Resolve.
                oemInfo = AppResources.GetString(resourceQuery, isRelativePath: true, logMessages: false);

            }
            catch (Exception ex)
            {
                Tracer.WriteLine(System.Diagnostics.TraceLevel.Warning, "Resource couldn't be resolved", ex.Message, true);
            }

            // Null from the lookup or a caught exception both yield fallback.
            return oemInfo ?? fallback;
        }

        #endregion
    }

}
