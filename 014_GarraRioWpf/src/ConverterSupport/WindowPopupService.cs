using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.PopupService;
using GarraRio.Wpf.Helpers.PopupService;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Point = Velbebex.Common.Types.Drawing.Point;
using Size = Velbebex.Common.Types.Drawing.Size;
using Color = System.Windows.Media.Color;

namespace ConverterSupport
{
    /// <summary>
    /// Shows view model views as owned popup windows, re-parents their bodies on show and hide, and
    /// moves locked popups by the same offset as the main window.
    /// </summary>
    internal sealed class WindowPopupService : PopupServiceBase
    {
        /// <summary>Holds the main window.</summary>
        static readonly Window _mainWindow;
        /// <summary>Holds the view locator.</summary>
        static readonly IViewLocator _viewLocator;
        /// <summary>Holds the synchronizer.</summary>
        static readonly ISynchronizer _synchronizer;
        /// <summary>Holds the last known bounds of the main window.</summary>
        Rectangle _lastWindowLocation;
        /// <summary>Holds the locked and visible windows.</summary>
        readonly IList<IPopupWindow> _visibleWindows = new List<IPopupWindow>();
        /// <summary>Holds the hidden windows.</summary>
        readonly IList<IPopupWindow> _hiddenWindows = new List<IPopupWindow>();
        /// <summary>Holds the original parents of the popup bodies.</summary>
        readonly Dictionary<Guid, object> _windowParents = new Dictionary<Guid, object>();

        /// <summary>Static c'tor.</summary>
        static WindowPopupService()
        {
            // MainView is null here when it is not a Window, and the constructor then throws.
            _mainWindow = VelbebexIoC.Default.Resolve<IViewLocator>("default").MainView as Window;
            _synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("default");
            _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("default");
        }

        /// <summary>C'tor.</summary>
        public WindowPopupService()
        {
            // Each instance subscribes to the static main window's events, so the main window
            // keeps every created service reachable through these handlers.
            if (_mainWindow == null) {
                throw new InvalidOperationException("Main window not found.");
            }
            _mainWindow.LocationChanged += LocationChanged;
            _mainWindow.SizeChanged += MainWindowSizeChanged;
            _mainWindow.Activated += MainWindowActivated;
        }

        /// <summary>Shows the view of the given view model as popup.</summary>
        /// <param name="viewModel">The current popup data context.</param>
        /// <param name="settings">The current popup settings.</param>
        /// <param name="relation">How other popups keep aligned to this one.</param>
        public override void ShowPopup(ViewModelBase viewModel, IPopupSettings settings, PopupRelation relation = default(PopupRelation))
        {
            // Don't create the same popup window twice
            if (!((ConcurrentDictionary<Type, object>)OpenPopups).TryAdd(viewModel.GetType(), null))
            {
                return;
            }

            // The default relation is replaced by top right.
            if (relation == default(PopupRelation)) relation = PopupRelation.UseTopRight;

            // Setup the local settings to position the popup relative to the main view
            var localSettings = new DependencyPropertyPopupSettings(settings)
            {
                Positions = new List<IPopupPosition>
                {
                    new PopupPosition(new PopupParent(_viewLocator.MainView as FrameworkElement),
                                      0)
                    {
                        // The same relation on both sides aligns the same corner of popup and main
                        // view.
                        ParentRelation = relation,
                        ChildRelation = relation
                    }
                }
            };

            // Create the view from the background on the ui thread
            _synchronizer.InvokeInBackground(() =>
            {
                // Show the popup on the ui thread
                _synchronizer.InvokeOnMainThread(() =>
                {
                    // Create the popup view
                    var view = _viewLocator.CreateView(viewModel.GetType(), new object[] { viewModel });
                    // Without a view nothing is shown and the reserved OpenPopups entry is
                    // removed again, so a later call can try again.
                    if (view == null)
                    {
                        object removed;
                        ((ConcurrentDictionary<Type, object>)OpenPopups).TryRemove(viewModel.GetType(), out removed);
                        return;
                    }

                    ((ConcurrentDictionary<Type, object>)OpenPopups).TryUpdate(viewModel.GetType(), view, null);
                    var controller = new PopupWindowController(localSettings, () => view, () => null, () => null);
                    // Removing the entry on close lets the same view model type be shown again.
                    controller.ClosedOrDismissed += () =>
                    {
                        object current;
                        ((ConcurrentDictionary<Type, object>)OpenPopups).TryRemove(viewModel.GetType(), out current);
                    };
                    controller.ParentClick();
                });
            }, "ShowPopup");
        }

        /// <summary>Clips the popup bounds to fit on screen.</summary>
        /// <param name="settings">The current popup settings.</param>
        /// <param name="location">The current location.</param>
        /// <param name="window">The current window.</param>
        static void ApplySize(IPopupSettings settings, ref Point location, PopupWindow window)
        {
            // With neither flag set, size and position stay untouched.
            if (!(settings.ReduceWidthToFitScreen || settings.ReduceHeightToFitScreen))
            {
                return;
            }

            var screens = ScreenEnumerator.GetScreens();
            var popupbounds = new System.Drawing.Rectangle(location.X, location.Y, (int)window.Width, (int)window.Height);
            // A popup rectangle on no screen gives null, and then nothing is clipped.
            var screen = screens.GetScreenForRect(popupbounds);

            if (screen == null)
            {
                return;
            }

            var bounds = screen.WorkingArea;

            // Test x-pos and width
            if (settings.ReduceWidthToFitScreen)
            {
                // Reducing width always moves x to the working area's left edge, even when the
                // popup fits.
                location.X = bounds.Left;

                // If the item does not fit, clip the width
                if (window.Width > bounds.Width)
                {
                    // For example, a popup 2000 wide on a working area 1920 wide becomes 1920
                    // wide.
                    window.Width = bounds.Width;
                }
            }

            // If the height does not fit, clip the height and adjust the y-pos
            if (!settings.ReduceHeightToFitScreen || window.Height <= bounds.Height)
            {
                // The height is clipped, and y moved to the top, only when it exceeds the working
                // area.
                return;
            }

            location.Y = bounds.Top;
            window.Height = bounds.Height;
        }

        /// <summary>Returns a new instance of a <see cref="IPopupWindow" />.</summary>
        /// <param name="a">The current popup body.</param>
        /// <param name="settings">The current popup window settings.</param>
        public override IPopupWindow ShowPopupWindow(object a, IPopupSettings settings)
        {
            // Search parent owner window
            var body = a as FrameworkElement;
            // This is thrown for any argument that is not a FrameworkElement, not only for null.
            if (body == null)
            {
                throw new ArgumentNullException($"Parameter '{nameof(a)}' is no valid {nameof(FrameworkElement)}.");
            }

            // The body may have no window, in which case the main window becomes the owner.
            var parent = Window.GetWindow(body);

            var popUpWindow = new PopupWindow(settings)
            {
                Owner = parent ?? _mainWindow,
                Background =
                    new SolidColorBrush(new Color
                    {
                        A = 0,
                        R = 200,
                        G = 200,
                        B = 200
                    }),
                AllowsTransparency = true
            };

            try
            {
                // Remember the original parent
                _windowParents.Add(popUpWindow.Guid, body.Parent);

                // Put body into popup
                DetachFromParent(body);
                popUpWindow.Body = body;
                // A popup shown without activation is restored from minimized, so it is visible.
                if (!popUpWindow.ShowActivated)
                {
                    // If show deactivated and window state is minimized, set window state normal
                    if (popUpWindow.WindowState == WindowState.Minimized)
                    {
                        popUpWindow.WindowState = WindowState.Normal;
                    }
                }

                // Use parent width
                if (settings.UseParentWidth)
                {
                    // Equal width, MinWidth and MaxWidth fix the width to the parent's width.
                    popUpWindow.Width = GetParentWidth(settings);
                    popUpWindow.MaxWidth = popUpWindow.Width;
                    popUpWindow.MinWidth = popUpWindow.Width;
                }

                // Hide the window until it is positioned
                popUpWindow.Opacity = 0;

                // Show window
                popUpWindow.Show();
                if (popUpWindow.ShowActivated)
                {
                    // Activate the window
                    popUpWindow.Activate();
                }

                // Memorize size to content
                var sizeToContent = popUpWindow.SizeToContent;

                popUpWindow.SizeToContent = SizeToContent.Manual;

                // Reset size to content
                popUpWindow.SizeToContent = sizeToContent;

                // Determine current transformation matrix
                var transformationMatrixPopUp = popUpWindow.GetDeviceTransform(popUpWindow.ResolveHostContainer().WorkingArea.Location);
                var transformationMatrixOwner = WindowPlacementHelper.DetermineTransformationMatrix(popUpWindow.Owner);

                // Determine location of host body
                var position = base.ComputeNewPopupPosition(settings,
                                                            new PopupWindow(settings)
                                                            {
                                                                Width = popUpWindow.Width * transformationMatrixPopUp.M11 / transformationMatrixOwner.M11,
                                                                Height = popUpWindow.Height * transformationMatrixPopUp.M22 / transformationMatrixOwner.M22
                                                            });

                // Transform the point from one coordinate system to the other
                var point = _transform(position, transformationMatrixOwner);

                // Keep the point within the display bounds
                point = popUpWindow.ClampToDisplayBounds(point, null);

                ApplySize(settings, ref point, popUpWindow);

                // Hold the point
                var location = popUpWindow.ScreenToWindowPoint(point);

                // Subscribe sizes
                popUpWindow.SizeChanged += (d, e) =>
                {
                    // Determine current bounds
                    var bounds = WindowPlacementHelper.GetVisualBounds(popUpWindow);

                    // Determine current transformation matrix
                    var transformationMatrix = WindowPlacementHelper.DetermineTransformationMatrix(popUpWindow);

                    // Transform the point from one coordinate system to the other
                    var transformedPoint = _transform(bounds.TopLeft, transformationMatrix);

                    // Adjust the point to the new size
                    var size = e.NewSize;
                    // Clamping with the new size keeps a grown popup on the display. The inverted
                    // matrix then maps the point back to window coordinates.
                    var adjustedPoint = popUpWindow.ClampToDisplayBounds(transformedPoint, new Size((int)size.Width, (int)size.Height));

                    // Invert the matrix
                    transformationMatrix.Invert();

                    // Transform the point back to the window's coordinate system
                    var newpoint = _transform(adjustedPoint, transformationMatrix);

                    // Move the window to the new point
                    popUpWindow.MoveTo(newpoint.X, newpoint.Y);
                };

                // Move popup window to location transformed into the parent's coordinate systems
                popUpWindow.MoveTo((int)location.X, (int)location.Y);

                // Reset opacity
                popUpWindow.Opacity = 1;

                // Remember the visible window
                _visibleWindows.Add(popUpWindow);
            }
            catch (PositionNotResolvable)
            {
                // A position that can't be resolved yields null, and the popup is not added to the
                // visible list.
                _reParent(popUpWindow);
                _windowParents.Remove(popUpWindow.Guid);
                popUpWindow.Close();
                return null;
            }
            return popUpWindow;
        }

        /// <summary>Pops the popup down.</summary>
        /// <param name="popup">The current popup.</param>
        public override void PopDown(IPopupWindow popup)
        {
            // Other IPopupWindow implementations are ignored.
            var popupWindow = popup as PopupWindow;
            if (popupWindow == null)
            {
                return;
            }

            // The owner is read before it is cleared, so focus can return to it afterwards, or to
            // the main window if there was none.
            var parent = popupWindow.Owner;
            if (parent == null)
            {
                parent = _mainWindow;
            }

            // The popup is hidden, not closed. Hidden popups are closed on the next activation of
            // the main window.
            popupWindow.IsVisible = false;
            popupWindow.Owner = null;

            _visibleWindows.Remove(popupWindow);

            // Restore the popup's parent
            _reParent(popupWindow);
            // The body is back in its original container before the popup is queued for closing.
            _hiddenWindows.Add(popupWindow);
            parent.Activate();
        }

        /// <summary>Returns the current popup.</summary>
        /// <param name="identifiers">The current <see cref="PopupIdentifiers" />.</param>
        public PopupWindow FindWindow(PopupIdentifiers identifiers) { return Application.Current.Windows.OfType<PopupWindow>().FirstOrDefault(window => window.Identifiers == identifiers); }

        /// <summary>Handler, raised when the main window moved.</summary>
        /// <param name="sender">The current event source.</param>
        /// <param name="e">The current <see cref="EventArgs" />.</param>
        void LocationChanged(object sender, EventArgs e)
        {
            // Determine window (unrotated)
            var current = WindowPlacementHelper.GetVisualBounds(_mainWindow);

            // Determine offsets
            var offsetY = current.Y - _lastWindowLocation.Y;
            var offsetX = current.X - _lastWindowLocation.X;
            // Until MainWindowSizeChanged records bounds, _lastWindowLocation is empty, so the
            // first offset is measured from 0,0.
            if (offsetX == 0 && offsetY == 0)
            {
                return;
            }

            // Move all locked popups exactly that offset
            foreach (var visibleWindow in _visibleWindows.Where(w => w.IsLocked))
            {
                // Only locked popups follow the main window; unlocked ones keep their screen
                // position.
                visibleWindow.MoveBy(offsetX, offsetY);
            }

            // Remember last position
            _lastWindowLocation = current;
        }

        /// <summary>Handler, raised when the main window resized.</summary>
        /// <param name="sender">The current event source.</param>
        /// <param name="e">The current <see cref="SizeChangedEventArgs" />.</param>
        void MainWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Remember the bounds if none are known yet
            if (_lastWindowLocation.Width == 0 || _lastWindowLocation.Height == 0)
            {
                // Bounds are captured only while the stored width or height is zero. After that
                // only LocationChanged updates them.
                _lastWindowLocation = WindowPlacementHelper.GetVisualBounds(_mainWindow);
            }
        }

        /// <summary>Restores the popup's parent.</summary>
        /// <param name="popupWindow">the current popup.</param>
        void _reParent(PopupWindow popupWindow)
        {
            if (popupWindow == null)
            {
                return;
            }

            // Remove the element from its parent
            var body = popupWindow.Body;
            DetachFromParent(body);
            // The body goes back only when a non-null parent was recorded. The entry is then
            // removed, so a popup is restored to its container at most once.
            if (_windowParents.ContainsKey(popupWindow.Guid) && _windowParents[popupWindow.Guid] != null && body != null)
            {
                AttachToParent(_windowParents[popupWindow.Guid], body);
                _windowParents.Remove(popupWindow.Guid);
            }
        }

        /// <summary>Closes the hidden popup windows when the main window is activated.</summary>
        /// <param name="sender">The current event source.</param>
        /// <param name="e">The current <see cref="EventArgs" />.</param>
        void MainWindowActivated(object sender, EventArgs e)
        {
            // Close all hidden popups
            if (_hiddenWindows.Count <= 0)
            {
                return;
            }

            // Each hidden popup is closed and removed from the front until the list is empty.
            while (_hiddenWindows.Count > 0)
            {
                (_hiddenWindows[0] as Window)?.Close();

                _hiddenWindows.RemoveAt(0);
            }
        }

        /// <summary>Removes an element from its parent.</summary>
        /// <param name="element">The current element.</param>
        internal static void DetachFromParent(FrameworkElement element)
        {
            // An element without a parent needs no detaching.
            if (element?.Parent == null)
            {
                return;
            }

            // Remove current from parent
            var contentControlParent = element.Parent as ContentControl;
            if (contentControlParent != null)
            {
                // Content is cleared only if it is this element, so other content is kept.
                if (object.Equals(contentControlParent.Content, element))
                {
                    contentControlParent.Content = null;
                }
                return;
            }
            var panelParent = element.Parent as Panel;
            if (panelParent != null)
            {
                if (panelParent.Children.Contains(element))
                {
                    panelParent.Children.Remove(element);
                }
                return;
            }
            var itemsControlParent = element.Parent as ItemsControl;
            if (itemsControlParent != null)
            {
                if (itemsControlParent.Items.Contains(element))
                {
                    itemsControlParent.Items.Remove(element);
                }
                return;
            }
            var contentPresenterParent = element.Parent as ContentPresenter;
            if (contentPresenterParent != null)
            {
                if (object.Equals(contentPresenterParent.Content, element))
                {
                    contentPresenterParent.Content = null;
                }
                return;
            }
            var decoratorParent = element.Parent as Decorator;
            if (decoratorParent != null)
            {
                if (object.Equals(decoratorParent.Child, element))
                {
                    decoratorParent.Child = null;
                }
                return;
            }
            // Any other parent type throws here. In ShowPopupWindow the original parent is already
            // recorded at that point, and only PositionNotResolvable is caught there, so this
            // exception reaches the caller.
            throw new ArgumentException("Parent type is not supported.");
        }

        /// <summary>Adds an element to its parent.</summary>
        /// <param name="parent">The current parent.</param>
        /// <param name="element">The current element.</param>
        internal static void AttachToParent(object parent, FrameworkElement element)
        {
            // Add current to parent
            var contentControlParent = parent as ContentControl;
            if (contentControlParent != null)
            {
                if (!object.Equals(contentControlParent.Content, element))
                {
                    contentControlParent.Content = element;
                }
                return;
            }
            var panelParent = parent as Panel;
            if (panelParent != null)
            {
                if (!panelParent.Children.Contains(element))
                {
                    panelParent.Children.Add(element);
                }
                return;
            }
            var itemsControlParent = parent as ItemsControl;
            if (itemsControlParent != null)
            {
                if (!itemsControlParent.Items.Contains(element))
                {
                    itemsControlParent.Items.Add(element);
                }
                return;
            }
            var contentPresenterParent = parent as ContentPresenter;
            if (contentPresenterParent != null)
            {
                if (!object.Equals(contentPresenterParent.Content, element))
                {
                    contentPresenterParent.Content = element;
                }
                return;
            }
            var decoratorParent = parent as Decorator;
            if (decoratorParent != null)
            {
                if (!object.Equals(decoratorParent.Child, element))
                {
                    decoratorParent.Child = element;
                }
                return;
            }
            // Same parent types as DetachFromParent. A parent recorded there but of another type
            // would already have thrown there.
            throw new ArgumentException("Parent type is not supported.");
        }

        /// <summary>Transforms a <see cref="Point" /> using a <see cref="Matrix" />.</summary>
        /// <param name="point">The current <see cref="Point" /> to transform.</param>
        /// <param name="matrix">The current <see cref="Matrix" />.</param>
        static Point _transform(Point point, Matrix matrix)
        {
            // Transforms the point from one coordinate system to the other
            var transformed = matrix.Transform(new System.Windows.Point(point.X, point.Y));

            // Hold the point
            return new Point((int)transformed.X, (int)transformed.Y);
        }
    }
}
