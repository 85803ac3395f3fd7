using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs.File
{
    /// <summary>
    /// A file dialog's view model: what the dialog offers, and, once the user has chosen, the files chosen,
    /// handed to the owner's continuation. The dialog adapter runs <c>Execute</c> with a
    /// TaskCompletionSource&lt;bool&gt;, which is completed once the continuation has run.
    /// </summary>
    public abstract partial class FileDialogViewModelBase : ViewModelBase
    {
        private readonly Action<IReadOnlyList<string>> _chosen;

        /// <param name="chosen">Runs with the files the user chose.</param>
        protected FileDialogViewModelBase(Action<IReadOnlyList<string>> chosen)
        {
            _chosen = chosen;
            Execute = new RelayCommand<object>(parameter =>
            {
                Chosen = true;
                _chosen?.Invoke((FileNames ?? new[] { FilePath }).Where(name => !string.IsNullOrEmpty(name)).ToList());
                (parameter as TaskCompletionSource<bool>)?.TrySetResult(true);
            });
        }

        /// <summary>
        /// The folder the dialog opens in.
        /// </summary>
        public string InitialDirectory { get; set; }

        /// <summary>
        /// True once the user has chosen.
        /// </summary>
        public bool Chosen { get; private set; }
    }

    /// <summary>
    /// Opens a capture or setup.
    /// </summary>
    public partial class OpenDialogViewModel : FileDialogViewModelBase
    {
        public OpenDialogViewModel(Action<IReadOnlyList<string>> chosen)
            : base(chosen)
        {
        }
    }

    /// <summary>
    /// Saves a capture; <see cref="IsReadOnly"/> offers to save it read-only.
    /// </summary>
    public sealed partial class SaveDialogViewModel : FileDialogViewModelBase
    {
        public SaveDialogViewModel(Action<IReadOnlyList<string>> chosen)
            : base(chosen)
        {
        }

        public bool IsReadOnly { get; set; }
    }

    /// <summary>
    /// Opens a serial-decoding template.
    /// </summary>
    public sealed partial class OpenTemplateFileDialogViewModel : OpenDialogViewModel
    {
        public OpenTemplateFileDialogViewModel(Action<IReadOnlyList<string>> chosen)
            : base(chosen)
        {
        }
    }

    /// <summary>
    /// Opens a mask.
    /// </summary>
    public sealed partial class OpenMaskFileDialogViewModel : OpenDialogViewModel
    {
        public OpenMaskFileDialogViewModel(Action<IReadOnlyList<string>> chosen)
            : base(chosen)
        {
        }
    }

    /// <summary>
    /// What a file an action opens holds.
    /// </summary>
    public enum FileCategory
    {
        /// <summary>A script the action runs.</summary>
        Report,

        /// <summary>Any file (e.g. a log).</summary>
        Log,
    }

    /// <summary>
    /// Picks the file an action opens (a script, a log), offered by <see cref="Category"/>.
    /// </summary>
    public sealed partial class OpenActionDialogViewModel : OpenDialogViewModel
    {
        public OpenActionDialogViewModel(FileCategory category, Action<IReadOnlyList<string>> chosen)
            : base(chosen)
        {
            Category = category;
        }

        public FileCategory Category { get; }
    }
}
