namespace NorleFen.UI
{
    /// <summary>A dialog that asks the user where to save a file.</summary>
    public interface ISaveFileDialog
    {
        string Filter { get; set; }
        string InitialDirectory { get; set; }
        string FileName { get; set; }

        /// <param name="owner">The window (or a control in it) that owns the dialog; may be null.</param>
        DialogResults ShowDialog(object owner);
    }
}
