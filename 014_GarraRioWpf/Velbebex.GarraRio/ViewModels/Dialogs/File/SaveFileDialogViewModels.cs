using System;
using System.Collections.Generic;
using Velbebex.Common.Types.File;

namespace Velbebex.ViewModels.Dialogs.File
{
    /// <summary>
    /// Picks the file an action saves captures to, offering the types <see cref="Filters"/> names.
    /// </summary>
    public sealed partial class SaveFileActionDialogViewModel : FileDialogViewModelBase
    {
        public SaveFileActionDialogViewModel(SaveFilters filters, Action<IReadOnlyList<string>> chosen)
            : base(chosen)
        {
            Filters = filters;
        }

        public SaveFilters Filters { get; }
    }

    /// <summary>
    /// Picks the file an action exports decoded data to.
    /// </summary>
    public sealed partial class ExportDecoderActionDialogViewModel : FileDialogViewModelBase
    {
        public ExportDecoderActionDialogViewModel(Action<IReadOnlyList<string>> chosen)
            : base(chosen)
        {
        }
    }

    /// <summary>
    /// Picks the file the measurements are logged to.
    /// </summary>
    public sealed partial class MeasurementsLoggingFilePathDialogViewModel : FileDialogViewModelBase
    {
        public MeasurementsLoggingFilePathDialogViewModel(Action<IReadOnlyList<string>> chosen)
            : base(chosen)
        {
        }
    }

    /// <summary>
    /// Picks the file a capture is exported to, offering the types <see cref="Filter"/> names.
    /// </summary>
    public sealed partial class ExportFileDialogViewModel : FileDialogViewModelBase
    {
        public ExportFileDialogViewModel(SaveFilters filter, Action<IReadOnlyList<string>> chosen)
            : base(chosen)
        {
            Filter = filter;
        }

        public SaveFilters Filter { get; }
    }

    /// <summary>
    /// Picks the file <see cref="Result"/> is saved to.
    /// </summary>
    public sealed partial class SelectFileSaveDialogViewModel<T> : FileDialogViewModelBase
    {
        public SelectFileSaveDialogViewModel(T result, string directory, SaveFilters filter, Action<IReadOnlyList<string>> chosen)
            : base(chosen)
        {
            Result = result;
            Directory = directory;
            Filter = filter;
        }

        public T Result { get; }

        public string Directory { get; }

        public SaveFilters Filter { get; }
    }

    /// <summary>
    /// Picks one file to open, or several when <see cref="IsMultiSelect"/>, with the filter named by
    /// <see cref="Filter"/> (a key of the program's texts; null for captures and setups).
    /// </summary>
    public sealed partial class SelectFileOpenDialogViewModel : FileDialogViewModelBase
    {
        public SelectFileOpenDialogViewModel(string directory, string filter, bool isMultiSelect, Action<IReadOnlyList<string>> chosen)
            : base(chosen)
        {
            Directory = directory;
            Filter = filter;
            IsMultiSelect = isMultiSelect;
        }

        public string Directory { get; }

        public string Filter { get; }

        public bool IsMultiSelect { get; }
    }
}
