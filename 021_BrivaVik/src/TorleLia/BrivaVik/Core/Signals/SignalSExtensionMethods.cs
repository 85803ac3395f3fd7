/*
 * Clones a SignalS, and if cloning throws OutOfMemoryException, asks for a one-time large object
 * heap compaction, forces a full collection and retries once; a second failure propagates to the
 * caller.
 */
using System;
using System.Runtime;
using BrivaVik.Signals;

namespace TorleLia.BrivaVik.Core.Signals
{
    public static class SignalSExtensionMethods
    {
        public static SignalS CloneWithGarbageCollection(this SignalS signalS)
        {
            try
            {
                return signalS.Clone();
            }
            catch (OutOfMemoryException)
            {
                GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
                GC.Collect();
                return signalS.Clone();
            }
        }
    }
}
