using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using GarraRio.ViewModels;
using Velbebex.Common;
using Velbebex.Common.Interfaces;
using Velbebex.Common.Types.Events;
using Velbebex.GarraRio;
using Velbebex.GarraRio.Reactive.SaveLoad;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Dialogs;
using Velbebex.Services.Layouts;
using Velbebex.Services.Viewports;
using Velbebex.ViewModels.Graph;
using Velbebex.ViewModels.MoreTools;
using Velbebex.ViewModels.MoreTools.OptionsPanel;
using Velbebex.ViewModels.MoreTools.ToolsPanel;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.Toolbars;
using Velbebex.ViewModels.ViewModels.MainView;

namespace Velbebex.ViewModels.MainWindow
{
    /// <summary>
    /// The view model of the main window, made once the bootstraps have registered the program's
    /// types: the toolbars, the properties sheet with its tools panel, the options panel, the lightbox over
    /// the window and full screen; the window's layout and the panels' state are kept between starts.
    /// Each area adds the panels it holds in a part of its own.
    /// </summary>
    public sealed partial class MainWindowViewModel : ViewModelBase, IFullscreenModeService
    {
        private readonly LayoutPreferences _layout;
        private readonly IEventPublisher _eventPublisher;
        private ViewModelBase _lightboxContent;
        private bool _isFullscreen;

        /// <summary>
        /// The main window of the program: the device controller the model's bootstrap made, the layout kept
        /// in the user's local data folder, the synchronizer's main thread and the event publisher.
        /// </summary>
        public MainWindowViewModel()
            : this(VelbebexIoC.Default.Resolve<DeviceController>(), LayoutPreferences.Instance,
                   VelbebexIoC.Default.Resolve<ISynchronizer>().MainScheduler, VelbebexIoC.Default.Resolve<IEventPublisher>())
        {
        }

        internal MainWindowViewModel(DeviceController controller, LayoutPreferences layout, IScheduler scheduler, IEventPublisher eventPublisher)
        {
            DeviceController = controller;
            _layout = layout;
            _eventPublisher = eventPublisher;

            OptionsPanel = ShouldDispose(new OptionsPanelViewModel(layout));
            ToolsPanel = ShouldDispose(new ToolsPanelViewModel(layout));
            ToolbarTray = ShouldDispose(new ToolbarTrayViewModel(controller, OptionsPanel, ShowMoreTools, scheduler));
            FavouritesToolbarTray = ShouldDispose(new FavouritesToolbarTrayViewModel(ToolsPanel));
            PropertiesSheet = ShouldDispose(new PropertiesSheetViewModel(controller, OptionsPanel, ToolsPanel));
            foreach (var tool in ToolsPanel.Tools.Append(ToolsPanel.MoreToolsToolsPanelViewModel))
                tool.Pressed += OnToolPressed;

            OpenFileCommand = new RelayCommand<string>(OpenFile);
            CloseLightbox = new RelayCommand(() => LightboxContent?.Dispose());
            EnterFullscreen = new RelayCommand(() => IsFullscreen = true);
            ExitFullscreenCommand = new RelayCommand(ExitFullscreen);
            EventHandler runningChanged = (sender, e) => scheduler.Schedule(() => RaisePropertyChanged(nameof(ToolboxCurrentlyBusy)));
            controller.RunningChanged += runningChanged;
            ShouldDispose(System.Reactive.Disposables.Disposable.Create(() => controller.RunningChanged -= runningChanged));

            // The lightbox and full screen are asked for by views and services that do not hold the window.
            VelbebexIoC.Default.Register<MainWindowViewModel>().Factory(type => this);
            VelbebexIoC.Default.Register<IFullscreenModeService, MainWindowViewModel>().Factory(type => this);
        }

        public DeviceController DeviceController { get; }

        /// <summary>The window's layout and the panels' state, kept between starts.</summary>
        public LayoutPreferences Layout => _layout;

        public ToolbarTrayViewModel ToolbarTray { get; }

        public FavouritesToolbarTrayViewModel FavouritesToolbarTray { get; }

        public PropertiesSheetViewModel PropertiesSheet { get; }

        public ToolsPanelViewModel ToolsPanel { get; }

        public OptionsPanelViewModel OptionsPanel { get; }

        /// <summary>
        /// The dialogs that opening a setup may show; the model opens the files named on the command line with
        /// them.
        /// </summary>
        public IDialogService SetupDialogs => VelbebexIoC.Default.Resolve<IDialogService>();

        /// <summary>
        /// True while the scope is running: closing the window then asks first, since the capture under way
        /// would be lost.
        /// </summary>
        public bool ToolboxCurrentlyBusy => DeviceController.IsRunning;

        /// <summary>Opens the file given as the parameter (a file dropped on the window).</summary>
        public ICommand OpenFileCommand { get; }

        #region Lightbox

        /// <summary>The dialog shown in the lightbox over the window; null while there is none.</summary>
        public ViewModelBase LightboxContent
        {
            get => _lightboxContent;
            private set
            {
                if (SetProperty(ref _lightboxContent, value))
                    RaisePropertyChanged(nameof(IsLightboxOpen));
            }
        }

        public bool IsLightboxOpen => LightboxContent != null;

        /// <summary>Closes the lightbox: its dialog ends unanswered.</summary>
        public ICommand CloseLightbox { get; }

        /// <summary>
        /// Shows <paramref name="content"/> in the lightbox over the window, in place of what it showed, until
        /// the dialog ends (is disposed); the windows that listen for it (the main window, the viewport windows)
        /// keep their input from the user until it closes.
        /// </summary>
        public void ShowLightbox(ViewModelBase content)
        {
            var wasOpen = IsLightboxOpen;
            LightboxContent = content;
            content.WhenDisposing.Subscribe(_ =>
            {
                if (LightboxContent == content)
                    HideLightbox();
            });
            if (!wasOpen)
                _eventPublisher.Publish(new LightboxOpeningEvent());
        }

        private void HideLightbox()
        {
            if (!IsLightboxOpen)
                return;
            LightboxContent = null;
            _eventPublisher.Publish(new LightboxClosingEvent());
        }

        #endregion

        #region Full screen

        /// <summary>True while the window covers the whole screen, without its toolbars and properties sheet.</summary>
        public bool IsFullscreen
        {
            get => _isFullscreen;
            private set => SetProperty(ref _isFullscreen, value);
        }

        public ICommand EnterFullscreen { get; }

        public ICommand ExitFullscreenCommand { get; }

        /// <summary>Leaves the full screen that shows: a view's (its body's full-screen window) while one is, else the window's.</summary>
        public void ExitFullscreen()
        {
            var view = MainViewportGrid.Members.FirstOrDefault(member => member.Body.ShouldFullscreen);
            if (view != null)
                view.Body.LeaveFullscreen.Execute(null);
            else
                IsFullscreen = false;
        }

        #endregion

        #region Layout

        /// <summary>The window's left edge; NaN for the place Windows gives a new window.</summary>
        public double WindowLeft
        {
            get => _layout.WindowLeft;
            set => SetLayout(value, _layout.WindowLeft, v => _layout.WindowLeft = v);
        }

        public double WindowTop
        {
            get => _layout.WindowTop;
            set => SetLayout(value, _layout.WindowTop, v => _layout.WindowTop = v);
        }

        public double WindowWidth
        {
            get => _layout.WindowWidth;
            set => SetLayout(value, _layout.WindowWidth, v => _layout.WindowWidth = v);
        }

        public double WindowHeight
        {
            get => _layout.WindowHeight;
            set => SetLayout(value, _layout.WindowHeight, v => _layout.WindowHeight = v);
        }

        public bool IsMaximized
        {
            get => _layout.WindowMaximized;
            set
            {
                if (_layout.WindowMaximized == value)
                    return;
                _layout.WindowMaximized = value;
                RaisePropertyChanged();
            }
        }

        private void SetLayout(double value, double now, Action<double> set, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (value.Equals(now))
                return;
            set(value);
            RaisePropertyChanged(propertyName);
        }

        #endregion

        private void OpenFile(string fileName)
        {
            if (!string.IsNullOrEmpty(fileName))
                FileHandling.OpenFiles(new[] { fileName }, SetupDialogs, DeviceController.ScopeModel);
        }

        private void ShowMoreTools() => OptionsPanel.Show(new MoreToolsOptionsPanelViewModel(ToolsPanel.Tools));

        /// <summary>
        /// Opens the main window's own tools: the panels of the options panel, full screen, the copies of the
        /// selected graph (as an image) and of the buffer shown (as text, the CSV a save writes) to the clipboard, a
        /// text annotation on the selected graph, and the tools' dialogs (<see cref="ToolDialogs"/>). Every press is
        /// then published, for the areas that follow it.
        /// </summary>
        private void OnToolPressed(MoreToolsViewModelBase tool)
        {
            var model = DeviceController.ScopeModel;
            switch (tool)
            {
                case MoreToolsToolsPanelViewModel _:
                    ShowMoreTools();
                    break;
                case FullscreenModeToolsPanelViewModel _:
                    IsFullscreen = true;
                    break;
                case MeasurementsToolsPanelViewModel _:
                    OptionsPanel.Show(new MeasurementsOptionsPanelViewModel());
                    break;
                case MasksToolsPanelViewModel _:
                    OptionsPanel.Show(new MaskOptionsPanelViewModel((model.Channels.FirstOrDefault(c => c.Enabled) ?? model.Channels[0]).Name));
                    break;
                case MathChannelsToolsPanelViewModel _:
                    OptionsPanel.Show(new MathLibraryOptionsPanelViewModel());
                    break;
                case ReferenceWaveformsToolsPanelViewModel _:
                    OptionsPanel.Show(new ReferenceWaveformOptionsPanelViewModel());
                    break;
                case RulersToolsPanelViewModel _:
                    OptionsPanel.Show(new RulersOptionsPanelViewModel());
                    break;
                case InstrumentsToolsPanelViewModel _:
                    OptionsPanel.Show(new InstrumentsOptionsPanelViewModel(model));
                    break;
                case ViewportsToolsPanelViewModel _:
                    OptionsPanel.Show(new ViewportsOptionsPanelViewModel());
                    break;
                case DeepMeasureToolsPanelViewModel _:
                    OptionsPanel.Show(new DeepMeasureOptionsPanelViewModel());
                    break;
                case SerialDecodingToolsPanelViewModel _:
                    OptionsPanel.Show(new SerialDecodingOptionsPanelViewModel());
                    break;
                case ActionsToolsPanelViewModel _:
                    OptionsPanel.Show(new ActionOptionsPanelViewModel());
                    break;
                case SettingsToolsPanelViewModel _:
                    OptionsPanel.Show(new SettingsOptionsPanelViewModel());
                    break;
                case CopyAsImageToolsPanelViewModel _ when MainViewportGrid.SelectedGraph != null:
                    VelbebexIoC.Default.Resolve<IClipboard>().SetImage(GraphRenderer.Render(MainViewportGrid.SelectedGraph));
                    break;
                case CopyAsTextToolsPanelViewModel _ when model.SelectedBuffer != null:
                    var text = new StringWriter();
                    SaveFileManager.WriteCsv(text, new[] { model.SelectedBuffer });
                    VelbebexIoC.Default.Resolve<IClipboard>().SetText(text.ToString());
                    break;
                case AnnotationsToolsPanelViewModel _:
                    MainViewportGrid.SelectedGraph?.AddTextAnnotation.Execute(null);
                    break;
                case ResetConfigToolsPanelViewModel _:
                    model.ApplySettings(new ScopeModel(DeviceController).GetSettings());
                    break;
            }

            ToolDialogs.Open(tool.Key);
            _eventPublisher.Publish(tool);
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            foreach (var tool in ToolsPanel.Tools.Append(ToolsPanel.MoreToolsToolsPanelViewModel))
                tool.Pressed -= OnToolPressed;
            try
            {
                _layout.Save();
            }
            catch (Exception error)
            {
                Tracer.WriteException(TraceLevel.Warning, "GarraRio: the layout cannot be saved to " + _layout.FilePath + ".", error);
            }
        }
    }
}
