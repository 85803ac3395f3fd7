using System.Windows.Input;

namespace Velbebex.ViewModels.Dialogs.File
{
    /// <summary>
    /// What the file dialog adapters (ConverterSupport.FileDialogAdapter) read and set.
    /// </summary>
    public abstract partial class FileDialogViewModelBase
    {
        /// <summary>The file the user chose.</summary>
        public string FilePath { get; set; }

        /// <summary>Every file the user chose.</summary>
        public string[] FileNames { get; set; }

        /// <summary>Run once the user has chosen, with a TaskCompletionSource&lt;bool&gt; it completes when done.</summary>
        public ICommand Execute { get; protected set; }
    }
}
