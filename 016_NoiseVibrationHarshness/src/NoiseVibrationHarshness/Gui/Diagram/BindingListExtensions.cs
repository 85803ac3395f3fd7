/*
 * Adds many items to a BindingList with per-item change notifications turned off, then raises one
 * reset instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace NoiseVibrationHarshness.Gui.Diagram
{
    public static class BindingListExtensions
    {
        public static void AddRange<T>(this BindingList<T> bindingList, IEnumerable<T> collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }

            // Remembered so that a list whose events were already off stays off and gets no reset.
            bool oldValue = bindingList.RaiseListChangedEvents;

            try
            {
                bindingList.RaiseListChangedEvents = false;

                foreach (var item in collection)
                {
                    bindingList.Add(item);
                }
            }
            finally
            {
                // Restored in finally, so events come back on even if enumeration throws, and the
                // reset then reports whatever items were added.
                bindingList.RaiseListChangedEvents = oldValue;
                if (bindingList.RaiseListChangedEvents)
                {
                    bindingList.ResetBindings();
                }
            }
        }
    }
}
