using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Viewports;
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using GarraRio.Wpf.Viewports.Grid;

namespace GarraRio.Wpf.Viewports
{
    /// <summary>
    /// Theoretically, this view could present anything, regardless of body, but intention is to show
    /// the normal body when not presenting the grid.
    /// </summary>
    internal sealed partial class MemberBodyView : UserControl, IComponentConnector
    {
        // If we fullscreen, then we create a window to get the fullscreen experience.
        // Effectively we do what "Grid" does.
        private Window? _window = null;

        /// <summary>
        /// Set from DataContext changes; null when the context is not a MemberBodyViewModel, and
        /// then nothing is attached.
        /// </summary>
        private MemberBodyViewModel? _viewModel;
        private IDisposable? _vmDisposable;
        /// <summary>
        /// Set when fullscreen is asked for before the view has a presentation source;
        /// OnLayoutUpdated consumes it once.
        /// </summary>
        private bool _pendingFullscreen = false;

        public MemberBodyView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// It is assumed that you have just activated a window.
        /// </summary>
        private void ReactivateBody(object sender, EventArgs e)
        {
            var windowView = sender as Window;
            // Skip leaving fullscreen while the fullscreen window owns other windows, since
            // activating those deactivates this one.
            if (windowView is not null && windowView.OwnedWindows.Count > 0) return;
            // Leaving goes through the view model so ShouldFullscreen stays the one source of
            // truth for the window.
            _viewModel?.LeaveFullscreen.Execute(null);
        }

        private void DeactivateBody()
        {
            if (_window is null) return;

            // We want to specifically remove this handler
            // We need to grab the content before we do it
            var content = ContentBody.DataContext;

            // The body must be detached from the window before it can be given back to
            // ContentParent, as an element has one parent.
            _window.Content = null;
            _window.Close();
            _window.Deactivated -= ReactivateBody;

            // Both handlers are removed so a closed window cannot trigger LeaveFullscreen again.
            Application.Current.Deactivated -= ReactivateBody;
            _window = null;

            ContentParent.Content = ContentBody;
            // The data context is restored because moving the body between parents can change what
            // it inherits.
            ContentBody.DataContext = content;
        }

        private void ActivateBody()
        {
            var content = ContentBody.DataContext;
            // PointToScreen needs a presentation source, so positioning is deferred until the view
            // is shown.
            if (PresentationSource.FromVisual(this) is null)
            {
                // Not shown yet, so try again once the layout has been updated.
                _pendingFullscreen = true;
                return;
            }

            // Managed window
            Point position = ContentBody.PointToScreen(new Point(0, 0));
            // Clear the body from its parent first so the window can take it as content.
            ContentParent.Content = null;
            _window = new ViewportGridWindow(true)
            {
                WindowStyle = WindowStyle.None,
                WindowContent = ContentBody,
                Top = position.Y,
                Left = position.X
            };
            ContentBody.DataContext = content;
            _window.Show();
            // Maximise after Show so the window maximises on the screen where it was placed via
            // Top and Left.
            _window.WindowState = WindowState.Maximized;
            _window.Deactivated += ReactivateBody;
            Application.Current.Deactivated += ReactivateBody;
        }

        private void ToggleFullscreen(bool fullscreen)
        {
            // Only acts on a real change, so repeated true or false values are no-ops.
            if (_window is null && fullscreen)
            {
                ActivateBody();
            }
            else if (_window is not null && !fullscreen)
            {
                DeactivateBody();
            }
        }

        private void ReleaseViewModelEvents()
        {
            _vmDisposable?.Dispose();
            _vmDisposable = null;
        }

        private void AttachViewModelEvents()
        {
            if (_viewModel is null) return;

            _vmDisposable?.Dispose();
            // Replaces any earlier subscription so OnLoaded and DataContext changes never stack
            // handlers.
            _vmDisposable = _viewModel.AttachMethodUp<MemberBodyViewModel, bool>(() => _viewModel.ShouldFullscreen, ToggleFullscreen);
            // Apply the current value at once, since the subscription only reports later changes.
            ToggleFullscreen(_viewModel.ShouldFullscreen);
        }

        private void DataContextDidChange(object sender, DependencyPropertyChangedEventArgs e)
        {
            ReleaseViewModelEvents();
            _viewModel = e.NewValue as MemberBodyViewModel;
            AttachViewModelEvents();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            ReleaseViewModelEvents();

            // We might still have a window
            this.DeactivateBody();
        }

        private void OnLayoutUpdated(object? sender, EventArgs e)
        {
            if (!_pendingFullscreen) return;
            _pendingFullscreen = false;

            ToggleFullscreen(true);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Reattaches after an unload released the subscription, for a view loaded again.
            AttachViewModelEvents();
        }
    }
}
