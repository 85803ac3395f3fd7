using System.IO;

namespace NorleFen.UI
{
    /// <summary>
    /// The options a file dialog shares with every other, set by the view models' option setters.
    /// </summary>
    public interface IFileDialog : IShowFileDialog
    {
        bool AddExtension { set; }

        bool CheckFileExists { set; }

        bool CheckPathExists { set; }

        string DefaultExt { set; }

        bool DereferenceLinks { set; }

        bool RestoreDirectory { set; }

        string Title { set; }

        bool ValidateNames { set; }

        string FileName { get; set; }

        string Filter { get; set; }

        /// <summary>The chosen filter, counted from 1.</summary>
        int FilterIndex { get; set; }

        string InitialDirectory { get; set; }
    }

    /// <summary>
    /// A dialog that asks the user for files to open.
    /// </summary>
    public interface IOpenFileDialog : IFileDialog
    {
        bool Multiselect { set; }

        bool ShowReadOnly { set; }

        Stream OpenFile();
    }

    /// <summary>
    /// A dialog that asks the user for a folder.
    /// </summary>
    public interface IFolderDialog : IShowFileDialog
    {
        string FolderName { get; set; }
    }
}
