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
        /// <param name="a">The current popup data context.</param>
        /// <param name="b">The current popup settings.</param>
        /// <param name="c">How other popups keep aligned to this one.</param>
        public override void ShowPopup(ViewModelBase a, IPopupSettings b, PopupRelation c = default(PopupRelation))
        {
            // Don't create the same popup window twice
            if (!((ConcurrentDictionary<Type, object>)OpenPopups).TryAdd(a.GetType(), null))
            {
                return;
            }

            // The default relation is replaced by top right.
            if (c == default(PopupRelation)) c = PopupRelation.UseTopRight;

            // Setup the local settings to position the popup relative to the main view
            var localSettings = new DependencyPropertyPopupSettings(b)
            {
                Positions = new List<IPopupPosition>
                {
                    new PopupPosition(new PopupParent(_viewLocator.MainView as FrameworkElement),
                                      0)
                    {
                        // The same relation on both sides aligns the same corner of popup and main
                        // view.
                        ParentRelation = c,
                        ChildRelation = c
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
                    var view = _viewLocator.CreateView(a.GetType(), new object[] { a });
                    // Without a view nothing is shown and the reserved OpenPopups entry is
                    // removed again, so a later call can try again.
                    if (view == null)
                    {
                        object removed;
                        ((ConcurrentDictionary<Type, object>)OpenPopups).TryRemove(a.GetType(), out removed);
                        return;
                    }

                    ((ConcurrentDictionary<Type, object>)OpenPopups).TryUpdate(a.GetType(), view, null);
                    var controller = new PopupWindowController(localSettings, () => view, () => null, () => null);
                    // Removing the entry on close lets the same view model type be shown again.
                    controller.ClosedOrDismissed += () =>
                    {
                        object current;
                        ((ConcurrentDictionary<Type, object>)OpenPopups).TryRemove(a.GetType(), out current);
                    };
                    controller.ParentClick();
                });
            }, "ShowPopup");
        }

        /// <summary>Clips the popup bounds to fit on screen.</summary>
        /// <param name="a">The current popup settings.</param>
        /// <param name="b">The current location.</param>
        /// <param name="c">The current window.</param>
        static void ApplySize(IPopupSettings a, ref Point b, PopupWindow c)
        {
            // With neither flag set, size and position stay untouched.
            if (!(a.ReduceWidthToFitScreen || a.ReduceHeightToFitScreen))
            {
                return;
            }

            var screens = ScreenEnumerator.GetScreens();
            var popupbounds = new System.Drawing.Rectangle(b.X, b.Y, (int)c.Width, (int)c.Height);
            // A popup rectangle on no screen gives null, and then nothing is clipped.
            var screen = screens.GetScreenForRect(popupbounds);

            if (screen == null)
            {
                return;
            }

            var bounds = screen.WorkingArea;

            // Test x-pos and width
            if (a.ReduceWidthToFitScreen)
            {
                // Reducing width always moves x to the working area's left edge, even when the
                // popup fits.
                b.X = bounds.Left;

                // If the item does not fit, clip the width
                if (c.Width > bounds.Width)
                {
                    // For example, a popup 2000 wide on a working area 1920 wide becomes 1920
                    // wide.
                    c.Width = bounds.Width;
                }
            }

            // If the height does not fit, clip the height and adjust the y-pos
            if (!a.ReduceHeightToFitScreen || c.Height <= bounds.Height)
            {
                // The height is clipped, and y moved to the top, only when it exceeds the working
                // area.
                return;
            }

            b.Y = bounds.Top;
            c.Height = bounds.Height;
        }

        /// <summary>Returns a new instance of a <see cref="IPopupWindow" />.</summary>
        /// <param name="a">The current popup body.</param>
        /// <param name="b">The current popup window settings.</param>
        public override IPopupWindow ShowPopupWindow(object a, IPopupSettings b)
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

            var popUpWindow = new PopupWindow(b)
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
                if (b.UseParentWidth)
                {
                    // Equal width, MinWidth and MaxWidth fix the width to the parent's width.
                    popUpWindow.Width = GetParentWidth(b);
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
                var position = base.ComputeNewPopupPosition(b,
                                                            new PopupWindow(b)
                                                            {
                                                                Width = popUpWindow.Width * transformationMatrixPopUp.M11 / transformationMatrixOwner.M11,
                                                                Height = popUpWindow.Height * transformationMatrixPopUp.M22 / transformationMatrixOwner.M22
                                                            });

                // Transform the point from one coordinate system to the other
                var point = _transform(position, transformationMatrixOwner);

                // Keep the point within the display bounds
                point = popUpWindow.ClampToDisplayBounds(point, null);

                ApplySize(b, ref point, popUpWindow);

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
        /// <param name="a">The current popup.</param>
        public override void PopDown(IPopupWindow a)
        {
            // Other IPopupWindow implementations are ignored.
            var popupWindow = a as PopupWindow;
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
        /// <param name="a">The current <see cref="PopupIdentifiers" />.</param>
        public PopupWindow FindWindow(PopupIdentifiers a) { return Application.Current.Windows.OfType<PopupWindow>().FirstOrDefault(b => b.Identifiers == a); }

        /// <summary>Handler, raised when the main window moved.</summary>
        /// <param name="a">The current event source.</param>
        /// <param name="b">The current <see cref="EventArgs" />.</param>
        void LocationChanged(object a, EventArgs b)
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
        /// <param name="a">The current event source.</param>
        /// <param name="b">The current <see cref="SizeChangedEventArgs" />.</param>
        void MainWindowSizeChanged(object a, SizeChangedEventArgs b)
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
        /// <param name="a">the current popup.</param>
        void _reParent(PopupWindow a)
        {
            if (a == null)
            {
                return;
            }

            // Remove the element from its parent
            var body = a.Body;
            DetachFromParent(body);
            // The body goes back only when a non-null parent was recorded. The entry is then
            // removed, so a popup is restored to its container at most once.
            if (_windowParents.ContainsKey(a.Guid) && _windowParents[a.Guid] != null && body != null)
            {
                AttachToParent(_windowParents[a.Guid], body);
                _windowParents.Remove(a.Guid);
            }
        }

        /// <summary>Closes the hidden popup windows when the main window is activated.</summary>
        /// <param name="a">The current event source.</param>
        /// <param name="b">The current <see cref="EventArgs" />.</param>
        void MainWindowActivated(object a, EventArgs b)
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
        /// <param name="a">The current element.</param>
        internal static void DetachFromParent(FrameworkElement a)
        {
            // An element without a parent needs no detaching.
            if (a?.Parent == null)
            {
                return;
            }

            // Remove current from parent
            var contentControlParent = a.Parent as ContentControl;
            if (contentControlParent != null)
            {
                // Content is cleared only if it is this element, so other content is kept.
                if (object.Equals(contentControlParent.Content, a))
                {
                    contentControlParent.Content = null;
                }
                return;
            }
            var panelParent = a.Parent as Panel;
            if (panelParent != null)
            {
                if (panelParent.Children.Contains(a))
                {
                    panelParent.Children.Remove(a);
                }
                return;
            }
            var itemsControlParent = a.Parent as ItemsControl;
            if (itemsControlParent != null)
            {
                if (itemsControlParent.Items.Contains(a))
                {
                    itemsControlParent.Items.Remove(a);
                }
                return;
            }
            var contentPresenterParent = a.Parent as ContentPresenter;
            if (contentPresenterParent != null)
            {
                if (object.Equals(contentPresenterParent.Content, a))
                {
                    contentPresenterParent.Content = null;
                }
                return;
            }
            var decoratorParent = a.Parent as Decorator;
            if (decoratorParent != null)
            {
                if (object.Equals(decoratorParent.Child, a))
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
        /// <param name="a">The current parent.</param>
        /// <param name="b">The current element.</param>
        internal static void AttachToParent(object a, FrameworkElement b)
        {
            // Add current to parent
            var contentControlParent = a as ContentControl;
            if (contentControlParent != null)
            {
                if (!object.Equals(contentControlParent.Content, b))
                {
                    contentControlParent.Content = b;
                }
                return;
            }
            var panelParent = a as Panel;
            if (panelParent != null)
            {
                if (!panelParent.Children.Contains(b))
                {
                    panelParent.Children.Add(b);
                }
                return;
            }
            var itemsControlParent = a as ItemsControl;
            if (itemsControlParent != null)
            {
                if (!itemsControlParent.Items.Contains(b))
                {
                    itemsControlParent.Items.Add(b);
                }
                return;
            }
            var contentPresenterParent = a as ContentPresenter;
            if (contentPresenterParent != null)
            {
                if (!object.Equals(contentPresenterParent.Content, b))
                {
                    contentPresenterParent.Content = b;
                }
                return;
            }
            var decoratorParent = a as Decorator;
            if (decoratorParent != null)
            {
                if (!object.Equals(decoratorParent.Child, b))
                {
                    decoratorParent.Child = b;
                }
                return;
            }
            // Same parent types as DetachFromParent. A parent recorded there but of another type
            // would already have thrown there.
            throw new ArgumentException("Parent type is not supported.");
        }

        /// <summary>Transforms a <see cref="Point" /> using a <see cref="Matrix" />.</summary>
        /// <param name="a">The current <see cref="Point" /> to transform.</param>
        /// <param name="b">The current <see cref="Matrix" />.</param>
        static Point _transform(Point a, Matrix b)
        {
            // Transforms the point from one coordinate system to the other
            var point = b.Transform(new System.Windows.Point(a.X, a.Y));

            // Hold the point
            return new Point((int)point.X, (int)point.Y);
        }
    }
}
