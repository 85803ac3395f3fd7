namespace Velbebex.Automotive.OBD.Commands
{
    /// <summary>
    /// Contains decides membership. Min and Max alone do not say whether the ends are inclusive.
    /// </summary>
    public interface IPidRange
    {
        /// <summary>
        /// The minimum.
        /// </summary>
        int Min { get; }

        /// <summary>
        /// The PID max.
        /// </summary>
        int Max { get; }

        /// <summary>
        /// Call to check if a given <see cref="System.Int32"/> exists within the current range of the
        /// <see cref="IPidRange"/>.
        /// </summary>
        /// <param name="pid">The given <see cref="System.Int32"/> to check if it is within this range.</param>
        /// <returns></returns>
        bool Contains(int pid);
    }
}
