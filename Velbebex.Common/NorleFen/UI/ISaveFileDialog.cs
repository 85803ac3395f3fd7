namespace NorleFen.UI
{
    /// <summary>A dialog that asks the user where to save a file.</summary>
    public interface ISaveFileDialog : IShowFileDialog
    {
        string Filter { get; set; }
        string InitialDirectory { get; set; }
        string FileName { get; set; }
    }
}
