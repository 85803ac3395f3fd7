using System.Collections.Generic;
using System.Windows.Input;
using Velbebex.Helpers.Files;

namespace Velbebex.ViewModels.Dialogs.File
{
    /// <summary>
    /// What the folder dialog adapter (ConverterSupport.FolderDialogAdapter) reads and sets.
    /// </summary>
    public partial class FolderBrowserDialogViewModel
    {
        /// <summary>The folder shown first, then the one the user chose.</summary>
        public string FolderName { get; set; }

        /// <summary>The file name, without its extension.</summary>
        public string Filename { get; set; }

        /// <summary>The types offered, one filter each, in order.</summary>
        public IEnumerable<GarraRioFileType> TypeFilters { get; protected set; }

        public GarraRioFileType SelectedType { get; set; }

        /// <summary>Run once the dialog closes, with a TaskCompletionSource&lt;bool&gt; it completes when done.</summary>
        public ICommand Execute { get; protected set; }
    }
}
