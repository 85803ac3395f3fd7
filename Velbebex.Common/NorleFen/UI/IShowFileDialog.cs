namespace NorleFen.UI
{
    /// <summary>A file or folder dialog that can be shown.</summary>
    public interface IShowFileDialog
    {
        /// <summary>Shows the dialog without an owner window.</summary>
        DialogResults ShowDialog();

        /// <param name="owner">The window (or a control in it) that owns the dialog; may be null.</param>
        DialogResults ShowDialog(object owner);
    }
}
