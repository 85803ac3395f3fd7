/*
 * Helpers for Windows Forms controls. One runs an action on the thread that owns a control and
 * reports whether it was queued, run at once or could not run. The others walk up the Parent chain
 * to find an ancestor by predicate, by type or as the containing form.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;

namespace QuavoRix.Windows.Forms
{
    public static class ControlExtensionMethods
    {
        public static ExecuteOnUiThreadResult ExecuteOnUiThread(this Control control, Action action)
        {
            // With a handle and a call from another thread, BeginInvoke posts the action and it
            // runs later on the UI thread. The caller does not wait, so Queued says nothing about
            // whether the action succeeded.
            if (control.IsHandleCreated && control.InvokeRequired)
            {
                control.BeginInvoke((MethodInvoker)(() => action.Invoke()));
                return ExecuteOnUiThreadResult.Queued;
            }
            // Without a handle InvokeRequired is false on every thread; a thread with no
            // synchronization context (a worker) cannot be the one that made the control.
            if (control.InvokeRequired
                || (!control.IsHandleCreated && SynchronizationContext.Current == null))
                return ExecuteOnUiThreadResult.CouldNotBeQueuedOrExecuted;

            action.Invoke();

            return ExecuteOnUiThreadResult.ExecutedSuccessfully;
        }

        public static Control? GetFirstParentWhere(this Control control, Predicate<Control> predicate)
        {
            control.ThrowIfNull(nameof(control));

            while (true)
            {
                // The search starts at the parent, so the control itself is never tested, and it
                // returns null once the top of the chain is passed.
                control = control.Parent;

                if (control is null)
                    return null;

                if (predicate(control))
                    return control;
            }
        }

        public static T? GetFirstParentOfType<T>(this Control control) where T : class
        {
            control.ThrowIfNull(nameof(control));

            // The filter c is T means any match passes the as cast, so null here only means no
            // ancestor of that type.
            return control.GetFirstParentWhere(c => c is T) as T;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Form? GetParentForm(this Control control)
        {
            control.ThrowIfNull(nameof(control));
            return control.FindForm();
        }
    }
}
