using System;
using System.Linq;
using Velbebex.GarraRio;
using Velbebex.GarraRio.Reactive.SaveLoad;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Dialogs;
using Velbebex.ViewModels.Dialogs.Printing;
using Velbebex.ViewModels.Feedback;
using NorleFen.Viewports.Enums;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.ConnectDetect;
using Velbebex.ViewModels.Dialogs.File;
using Velbebex.ViewModels.Graph;
using Velbebex.ViewModels.Notes;
using Velbebex.ViewModels.Viewports;
using Velbebex.ViewModels.Viewports.MainViewportGrid;
using Velbebex.ViewModels.Viewports.UtilityViewports.ChannelLabels;
using Velbebex.ViewModels.Viewports.UtilityViewports.ConnectDetect;
using Velbebex.ViewModels.Viewports.UtilityViewports.InteractiveTest;
using Velbebex.ViewModels.Viewports.UtilityViewports.Notes;
using Velbebex.ViewModels.SaveFileProcess;
using Velbebex.ViewModels.Settings;
using Velbebex.ViewModels.SetupByChannelLabel;
using Velbebex.ViewModels.SetupWizard;
using Velbebex.ViewModels.VehicleDetails;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// Opens the dialog of a tool of the More Tools panel or the favourites toolbar, by the tool's key, the way
    /// its view shows it: the file to open and the feedback window through the dialog service, connect-detect, the
    /// notes and the channel labels as utility views (and the guided steps of a test the setup wizard sets up), the
    /// others (user controls) in the main window's lightbox.
    /// </summary>
    public sealed partial class ToolDialogs
    {
        private readonly DeviceController _controller;
        private readonly Func<IDialogService> _dialogService;
        private readonly Action<ViewModelBase> _showInLightbox;
        private readonly SettingsStore _settings;
        private readonly Action<ViewportMemberType, Func<MemberHeaderViewModel>> _showUtility;

        /// <param name="showInLightbox">Shows a dialog in the main window's lightbox.</param>
        /// <param name="showUtility">Shows the utility view of a kind (the main viewport grid's ShowUtility): the one
        /// there is, or the one the function makes.</param>
        public ToolDialogs(DeviceController controller, Func<IDialogService> dialogService, Action<ViewModelBase> showInLightbox, SettingsStore settings, Action<ViewportMemberType, Func<MemberHeaderViewModel>> showUtility)
        {
            _controller = controller;
            _dialogService = dialogService;
            _showInLightbox = showInLightbox;
            _settings = settings;
            _showUtility = showUtility;
        }

        /// <summary>
        /// The session's vehicle details, which the vehicle-details dialog edits and save and send writes.
        /// </summary>
        public VehicleDetailsPropertiesViewModel VehicleDetails { get; } = new VehicleDetailsPropertiesViewModel();

        /// <summary>
        /// Opens the dialog of the tool <paramref name="toolKey"/>.
        /// </summary>
        /// <returns>The dialog's view model; null for a tool that has no dialog here.</returns>
        public ViewModelBase Open(string toolKey)
        {
            var model = _controller.ScopeModel;
            switch (toolKey)
            {
                case "OpenFile":
                    var open = new OpenDialogViewModel(files => FileHandling.OpenFiles(files.ToArray(), _dialogService(), model));
                    _dialogService().ShowModal(open);
                    return open;
                case "SendFeedback":
                    var feedback = new FeedbackDialogViewModel();
                    _dialogService().ShowModal(feedback);
                    return feedback;
                case "About":
                    return Lightbox(new AboutBoxViewModel(_controller));
                case "ConnectDevice":
                    return Lightbox(new DeviceSelectionViewModel(_controller));
                case "VehicleDetails":
                    return Lightbox(VehicleDetailsViewModel.Create(VehicleDetails, _settings));
                case "SetupWizard":
                    return Lightbox(SetupWizardFlow.Create(model, test => Utility(ViewportMemberType.InteractiveTest, () => new InteractiveTestMemberHeaderViewModel(test))));
                case "ConnectDetect":
                    return Utility(ViewportMemberType.ConnectDetect, () => new ConnectDetectMemberHeaderViewModel(new ConnectDetectViewModel(model)));
                case "Notes":
                    return Utility(ViewportMemberType.Notes, () => new NotesMemberHeaderViewModel(VelbebexIoC.Default.Resolve<NotesViewModel>()));
                case "ChannelLabels":
                    return Utility(ViewportMemberType.ChannelLabels, () => new ChannelLabelsMemberHeaderViewModel(VelbebexIoC.Default.Resolve<ChannelOptionsPanelViewModel>().ChannelLabels));
                case "SetupByChannelLabel":
                    return Lightbox(new SetupByChannelLabelViewModel(model));
                case "SaveFile":
                    return Lightbox(new SaveFileProcessViewModel(_controller, VehicleDetails, _settings));
                case "Print":
                    var graph = VelbebexIoC.Default.Resolve<MainViewportGridViewModel>().SelectedGraph;
                    return Lightbox(new PrintCallerViewModel(_controller, graph == null ? null : GraphRenderer.Render(graph)));
                default:
                    return null;
            }
        }

        /// <summary>
        /// Shows the utility view of <paramref name="type"/>; the view made, or null when the one there was is
        /// brought forward.
        /// </summary>
        private ViewModelBase Utility(ViewportMemberType type, Func<MemberHeaderViewModel> create)
        {
            MemberHeaderViewModel made = null;
            _showUtility(type, () => made = create());
            return made;
        }

        private ViewModelBase Lightbox(ViewModelBase dialog)
        {
            _showInLightbox(dialog);
            return dialog;
        }
    }
}
