/*
 * Code-behind for the application's main window, which uses services resolved from the IoC
 * container to route keyboard shortcuts, handle file drops and guard window closing. The
 * view-model constructor chains to the parameterless one, so the services exist before it
 * subscribes to the lightbox opening and closing events. Those events toggle a flag that
 * suppresses keyboard shortcuts and mouse clicks while a lightbox is shown. When the view model
 * reports the toolbox as busy, closing is cancelled and a confirmation is shown. The forceClosing
 * flag and an idle-priority Close let the second close attempt go through.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using NorleFen.UI.UIMessages;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.Services;
using Velbebex.Services.Feedback;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.Common.Types.Oem;
using System.Windows.Controls;
using Velbebex.MVVM.WPF;
using System.Linq;
using GarraRio.Wpf.Helpers.PopupService;
using Velbebex.ViewModels.MainWindow;
using Velbebex.Common.Types.Events;
using Velbebex.Services.EventPublishers;

namespace GarraRio.Wpf.MainView
{
#pragma warning disable CA1001
    internal sealed partial class MainWindow : Window
    {
        private readonly IKeyboardService keyboardService;
        private readonly IMessageService messageService;
        private readonly IEventPublisher messagePublisher;
        private readonly IUsageTimeService usageTimeService;
        /// <summary>
        /// Set only after the user confirms a busy-close prompt; once true, the next closing pass
        /// is allowed instead of cancelled.
        /// </summary>
        private bool forceClosing;
        private readonly IDisposable? lightboxOpeningSubscriber;
        private readonly IDisposable? lightboxClosingSubscriber;
        /// <summary>
        /// True between a lightbox opening event and its closing event; while set, key-up shortcuts
        /// are not routed and left mouse-button-up events are marked handled.
        /// </summary>
        private bool _isLightboxInBackground;
        private readonly MainWindowViewModel viewModel;

        /// <summary>
        /// Runs the parameterless constructor first, so messagePublisher is already resolved when
        /// the subscriptions below are made.
        /// </summary>
        public MainWindow(MainWindowViewModel viewModel) : this()
        {
            this.viewModel = viewModel;
            DataContext = viewModel;
            // The subscription tokens are kept so OnClosing can dispose them when the window
            // closes while the toolbox is not busy.
            lightboxOpeningSubscriber = messagePublisher.GetEvent<LightboxOpeningEvent>().Subscribe(OnLightboxOpeningEvent);
            lightboxClosingSubscriber = messagePublisher.GetEvent<LightboxClosingEvent>().Subscribe(OnLightboxClosingEvent);
        }

        public MainWindow()
        {
            keyboardService = VelbebexIoC.Default.Resolve<IKeyboardService>();
            messageService = VelbebexIoC.Default.Resolve<IMessageService>();
            messagePublisher = VelbebexIoC.Default.Resolve<IEventPublisher>();
            usageTimeService = VelbebexIoC.Default.Resolve<IUsageTimeService>();

            InitializeComponent();

            // Drag-and-drop is switched off while a thread-modal loop runs on this thread and
            // switched back on when it ends.
            ComponentDispatcher.EnterThreadModal += OnModalEntered;
            ComponentDispatcher.LeaveThreadModal += OnModalExited;
            AllowDrop = true;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Runs on every close attempt, including ones that are then cancelled for
            // confirmation.
            usageTimeService.ShowMessage();

            bool optionsPanelOpen = viewModel.ToolboxCurrentlyBusy;
            if (optionsPanelOpen)
            {
                // A busy toolbox may cancel this close pending confirmation, so the lightbox
                // subscriptions stay alive here.
                OnMainWindowClosing(this, e);
            }
            else
            {
                lightboxOpeningSubscriber?.Dispose();
                lightboxClosingSubscriber?.Dispose();
            }

            base.OnClosing(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            if (e.Key != Key.Space)
                return;

            if (e.Source is ContentControl contentControl && contentControl.Content is OptionsPanelViewModel)
            {
                // Marking Space handled at the preview stage, when the source hosts an
                // OptionsPanelViewModel, stops the bubbling KeyDown from acting on it.
                e.Handled = true;
            }
        }

        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            // Keys typed into text boxes, and any key while a lightbox is up, are left alone;
            // otherwise the keyboard service's return value decides whether the event is consumed.
            if ((e.OriginalSource is not TextBox) && !_isLightboxInBackground)
            {
                string keyCombination = KeyExtractor.GetKeyCombination(e);
                e.Handled = keyboardService.HandleKeySequence(keyCombination);
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (e.OriginalSource is not TextBox)
            {
                if (OwnedWindows.Cast<Window>().Any(w => w is PopupWindow pw && pw.IsVisible))
                {
                    //////////////////////////////////////////////////
                    // If a tool-box window is open, set the focus to the window itself.  This can be done by
                    // moving the focus to the next focusable window (because of the way this window is constructed,
                    // there won't be one.
                    //////////////////////////////////////////////////
                    TraversalRequest request = new(FocusNavigationDirection.Next);
                    MoveFocus(request);
                }
            }

            // Left clicks are consumed while a lightbox is in the background, after any focus move
            // above.
            e.Handled = _isLightboxInBackground;
            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnPreviewDrop(DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                if (e.Data.GetData(DataFormats.FileDrop) is string[] files)
                {
                    // Only the first dropped path is opened; an empty array or a payload that is
                    // not a string array leaves the event unhandled.
                    if (files.Length != 0)
                    {
                        viewModel.OpenFileCommand.Execute(files[0]);
                        e.Handled = true;
                    }
                }
            }
            base.OnPreviewDrop(e);
        }

#pragma warning restore CA1062

        private void OnMainWindowClosing(object sender, CancelEventArgs e)
        {
            CheckForFileLossBeforeShuttingDown(e, true);
        }

        private void OnIncrementalGuiClosing(object sender, CancelEventArgs e)
        {
            if (AppFeatures.FeatureSupported(AppFeatures.DataWillBeLostWarningFeatureName, false))
            {
                CheckForFileLossBeforeShuttingDown(e, false);
            }
        }

        /// <summary>
        /// On the first pass forceClosing is false, so the close is cancelled and a confirmation
        /// shown; confirming sets the flag and queues Close, and the next pass sees it true and
        /// lets the window close. With force true the device-busy prompt allows "do not display
        /// again"; with force false the open-file prompt does not.
        /// </summary>
        private void CheckForFileLossBeforeShuttingDown(CancelEventArgs e, bool force = false)
        {
            if (!force)
            {
                bool show = !forceClosing;
                e.Cancel = show;
                if (!show)
                    return;
                ShowOpenFileWhilstBusy(() =>
                {
                    forceClosing = true;
                    // Queuing Close at ApplicationIdle lets the current closing pass and the
                    // confirmation finish before the window tries to close again.
                    BeginInvoke(Close);
                });
                return;
            }

            e.Cancel = !forceClosing;
            if (forceClosing)
                return;
            ShowConnectToDeviceWhilstBusy(() =>
            {
                forceClosing = true;
                BeginInvoke(Close);
            });
        }
        private void BeginInvoke(Action method) => Dispatcher.BeginInvoke(method, System.Windows.Threading.DispatcherPriority.ApplicationIdle);

        private void ShowOpenFileWhilstBusy(Action onConfirmed) => messageService.ShowConfirmation(Labels.OpenFileWhilstDeviceBusyTitle, Labels.OpenFileWhilstDeviceBusyWarning, DoNotDisplayAgainOption.Disallow, onConfirmed);

        private void ShowConnectToDeviceWhilstBusy(Action onConfirmed)
        {
            messageService.ShowConfirmation(Labels.NewDeviceWhilstDeviceBusyTitle, Labels.NewDeviceWhilstDeviceBusyWarning, DoNotDisplayAgainOption.Allow, onConfirmed);
        }

        #region LightBox events methods
        /// <summary>
        /// Receives information of a open lightbox view.
        /// </summary>
        private void OnLightboxOpeningEvent(LightboxOpeningEvent lightboxOpeningEvent)
        {
            // Lightbox view is open, so set that state to active in MainWindow
            _isLightboxInBackground = true;
        }

        /// <summary>
        /// Receives information of a closing lightbox view.
        /// </summary>
        private void OnLightboxClosingEvent(LightboxClosingEvent lightboxClosingEvent)
        {
            // Restores shortcut and click handling in the main window.
            _isLightboxInBackground = false;
        }
        #endregion

        #region Modals
        private void OnModalEntered(object? sender, EventArgs e)
        {
            AllowDrop = false;
        }
        private void OnModalExited(object? sender, EventArgs e)
        {
            AllowDrop = true;
        }
        #endregion
    }
}
