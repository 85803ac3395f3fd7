using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;

namespace Velbebex.Common.WMI
{
    internal static class WmiQuery
    {
        /// <summary>
        /// The objects a WMI query returns; none where the platform has no WMI (Mono throws
        /// NotImplementedException or a type-initialisation error there).
        /// </summary>
        internal static List<ManagementBaseObject> Select(string query)
        {
            var result = new List<ManagementBaseObject>();
            try
            {
                using (var searcher = new ManagementObjectSearcher(query))
                {
                    foreach (var item in searcher.Get())
                        result.Add(item);
                }
            }
            catch (Exception ex) when (ex is NotImplementedException || ex is PlatformNotSupportedException || ex is TypeInitializationException || ex is ManagementException || ex is System.Runtime.InteropServices.COMException || ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                Tracer.WriteLine(TraceLevel.Warning, "WMI query '" + query + "' failed: " + ex.Message);
            }
            return result;
        }
    }
}
