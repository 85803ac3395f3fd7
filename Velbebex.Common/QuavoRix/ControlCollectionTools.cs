using System.Windows.Forms;

namespace QuavoRix
{
    public static class ControlCollectionTools
    {
        /// <summary>
        /// Removes the control at index from the collection and disposes it.
        /// </summary>
        public static void RemoveAndDisposeAt(this Control.ControlCollection controls, int index)
        {
            var control = controls[index];
            controls.RemoveAt(index);
            control.Dispose();
        }
    }
}
