using System.Collections.Generic;
using System.Linq;
using Velbebex.GarraRio;
using Velbebex.GarraRio.Reactive.SaveLoad;
using Velbebex.Helpers.Files;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Dialogs.RecentFiles;

namespace Velbebex.ViewModels.Dialogs.File.RecentFiles
{
    /// <summary>
    /// The files the user opened or saved last, the latest first. Opening one loads it into the scope, with its
    /// settings, and ends the dialog; a file that is no longer there cannot be opened.
    /// </summary>
    public sealed partial class RecentFilesDialogViewModel : ViewModelBase
    {
        private readonly DeviceController _controller;

        public RecentFilesDialogViewModel(DeviceController controller)
        {
            _controller = controller;
            Files = controller.Reactive.RecentFiles.Select(path => new RecentFileItemViewModel(path, this)).ToList();
        }

        public IReadOnlyList<RecentFileItemViewModel> Files { get; }

        /// <summary>
        /// Whether the last file opened loaded; null until one is opened.
        /// </summary>
        public bool? Opened { get; private set; }

        internal void Open(RecentFileItemViewModel item)
        {
            if (!item.Exists)
            {
                return;
            }

            var fileType = GarraRioFileType.NoType;
            Opened = _controller.ScopeModel.ProgressiveScopeFileModel.LoadFilterFromLegacyOrSingleFileFormat(LoadFileSettings.CreateFromProgress(item.FilePath, false), ref fileType, true);
            Dispose();
        }
    }
}
