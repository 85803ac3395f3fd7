/*
 * Tracks a screen-space mouse point from a drag in another window and works out which of five
 * named glyph elements in its template lies under that point. UpdateDockTarget runs only while
 * IsOverlayActive is true. It sets OverlayEnabled to show whether the point is inside the control,
 * raises Hovered with a viewport type derived from the header, and records the first glyph hit as
 * DockPosition. UpdateOverlayState runs only when IsOverlayActive is false and OverlayEnabled is
 * true. It raises DockRequested for any recorded position and then clears OverlayEnabled.
 * OnApplyTemplate must run before hit testing, because it fills the glyph fields.
 */
using System.Windows;
using System.Windows.Controls;
using ConverterSupport;
using Velbebex.Common.Types.Views;
using NorleFen.Viewports.Enums;
using Velbebex.MVVM.Extensions;
using DrawingPoint = Velbebex.Common.Types.Drawing.Point;

namespace GarraRio.Wpf.Controls
{
    internal sealed class GlyphOverlay : UserControl
    {
        /// <summary>
        /// Element names that OnApplyTemplate searches for in the visual tree, so the control's
        /// template has to name its glyphs exactly this way.
        /// </summary>
        private const string GlyphTop = "GlyphTop";
        private const string GlyphLeft = "GlyphLeft";
        private const string GlyphCenter = "GlyphCenter";
        private const string GlyphRight = "GlyphRight";
        private const string GlyphBottom = "GlyphBottom";
        /// <summary>
        /// Filled by OnApplyTemplate and hit-tested by UpdateDockTarget in top, left, center,
        /// right, bottom order.
        /// </summary>
        private FrameworkElement glyphTop;
        private FrameworkElement glyphLeft;
        private FrameworkElement glyphCenter;
        private FrameworkElement glyphRight;
        private FrameworkElement glyphBottom;
        /// <summary>
        /// Holding the key lets this class write OverlayEnabled while outside code can only read it
        /// through OverlayEnabledProperty.
        /// </summary>
        internal static readonly DependencyPropertyKey OverlayEnabledKey;
        public static DependencyProperty OverlayEnabledProperty;
        internal static readonly DependencyPropertyKey DockPositionKey;
        public static DependencyProperty DockPositionProperty;
        public static DependencyProperty GlyphShapeProperty;
        internal static readonly DependencyProperty IsOverlayActiveProperty;

        public static readonly RoutedEvent DockRequestedEvent;
        public static readonly RoutedEvent HoveredEvent;

        public delegate void DockRequestedHandler(object sender, DockRequestEventArgs e);

        public delegate void HoveredHandler(object sender, ViewportHoverEventArgs e);

        /// <summary>
        /// Turns the current hover state into a dock request and leaves the overlay disabled
        /// afterwards.
        /// </summary>
        public void UpdateOverlayState(HeaderElement header)
        {
            if (IsOverlayActive || !OverlayEnabled)
            {
                return;
            }

            // None means no glyph was under the pointer at the last update, so no DockRequested
            // event is raised.
            if (DockPosition != DockPosition.None)
            {
                OnDockRequested(header, DockPosition);
            }

            // Cleared whether or not a request was raised, so a second call returns at the guard
            // above until UpdateDockTarget enables the overlay again.
            SetValue(OverlayEnabledKey, false);
        }

        public void UpdateDockTarget(DrawingPoint aMousePoint, HeaderElement header, Window window)
        {
            if (!IsOverlayActive)
            {
                return;
            }

            var aWindow = Window.GetWindow(this);
            // Nothing happens when either window is missing or when the given window is the one
            // hosting this overlay.
            if (aWindow == null || window == null || window == aWindow)
            {
                return;
            }

            // Tests the whole control first. Leaving it clears OverlayEnabled and returns without
            // touching DockPosition, so the last position is kept.
            if (IsPointOverElement(aMousePoint, this))
            {
                if (!OverlayEnabled)
                {
                    SetValue(OverlayEnabledKey, true);
                }
            }
            else
            {
                if (OverlayEnabled)
                {
                    SetValue(OverlayEnabledKey, false);
                }
                return;
            }

            OnHover(header);

            // found is shared by reference across the calls, so only the first glyph that contains
            // the point sets DockPosition. For example, a point over both Top and Center yields
            // Top.
            var found = false;
            GO_ShowOverlayByMousePosition(glyphTop, DockPosition.Top, aMousePoint, ref found);
            GO_ShowOverlayByMousePosition(glyphLeft, DockPosition.Left, aMousePoint, ref found);
            // The center glyph is tested only when GlyphShape carries the Center flag, which is
            // the registered default.
            if (GlyphShape.HasFlag(GlyphShape.Center))
            {
                GO_ShowOverlayByMousePosition(glyphCenter, DockPosition.Center, aMousePoint, ref found);
            }
            GO_ShowOverlayByMousePosition(glyphRight, DockPosition.Right, aMousePoint, ref found);
            GO_ShowOverlayByMousePosition(glyphBottom, DockPosition.Bottom, aMousePoint, ref found);
            // When no glyph contains the point, DockPosition goes back to None.
            if (!found)
            {
                SetValue(DockPositionKey, DockPosition.None);
            }
        }

        /// <summary>
        /// Builds a screen rectangle for the element and tests the mouse point against it. The
        /// rectangle is the element's offset inside the window plus the window's screen position,
        /// with the caption height and 2 more added to Y. With the window at (100,50), the element
        /// at (10,20) and a caption of 23, the rectangle starts at (110,95) and spans ActualWidth
        /// by ActualHeight.
        /// </summary>
        private bool IsPointOverElement(DrawingPoint aMousePoint, FrameworkElement frameworkElement)
        {
            var aWindow = Window.GetWindow(this);
            if (aWindow == null)
            {
                return false;
            }
            var globalPos = frameworkElement.TransformToAncestor(aWindow).Transform(new Point(0, 0));
            var aPos = WindowExtensions.GetWindowPositionOnScreen(aWindow);
            var rect = new Rect(aPos.X + globalPos.X,
                aPos.Y + globalPos.Y + SystemParameters.WindowCaptionHeight + 2, frameworkElement.ActualWidth, frameworkElement.ActualHeight);
            return rect.Contains(aMousePoint.X, aMousePoint.Y);
        }

        /// <summary>
        /// Does nothing once an earlier glyph has matched. Otherwise it stores the hit result in
        /// found and records this glyph's position on a hit.
        /// </summary>
        private void GO_ShowOverlayByMousePosition(FrameworkElement previewElement, DockPosition dockPosition, DrawingPoint aMousePoint, ref bool found)
        {
            if (found)
            {
                return;
            }

            found = IsPointOverElement(aMousePoint, previewElement);
            if (found)
            {
                SetValue(DockPositionKey, dockPosition);
            }
        }

        public bool OverlayEnabled => (bool)GetValue(OverlayEnabledProperty);

        /// <summary>
        /// The setter writes through DockPositionKey, so this class and its callers can assign the
        /// value even though the property is registered read-only.
        /// </summary>
        public DockPosition DockPosition { get => (DockPosition)GetValue(DockPositionProperty); set => SetValue(DockPositionKey, value); }

        public GlyphShape GlyphShape { get => (GlyphShape)GetValue(GlyphShapeProperty); set => SetValue(GlyphShapeProperty, value); }

        public bool IsOverlayActive { get => (bool)GetValue(IsOverlayActiveProperty); set => SetValue(IsOverlayActiveProperty, value); }

        /// <summary>
        /// Handlers are stored in the routed-event system, not in a delegate field, so they take
        /// part in the tunnel routing registered in the static constructor.
        /// </summary>
        public event DockRequestedHandler DockRequested { add => AddHandler(DockRequestedEvent, value); remove => RemoveHandler(DockRequestedEvent, value); }

        public event HoveredHandler Hovered { add => AddHandler(HoveredEvent, value); remove => RemoveHandler(HoveredEvent, value); }

        private void OnDockRequested(HeaderElement header, DockPosition dockPosition)
        {
            var e = new DockRequestEventArgs(DockRequestedEvent, header, dockPosition);
            RaiseEvent(e);
        }

        /// <summary>
        /// Maps the header's runtime type to a ViewportMemberType. The checks run in order and the
        /// first match wins, and a header matching none of them reports Graph.
        /// </summary>
        private void OnHover(HeaderElement header)
        {
            var viewportType = ViewportMemberType.Graph;
            if (header is GraphMemberHeaderView)
            {
                viewportType = ViewportMemberType.Graph;
            }
            else if (header is ThumbnailViewerMemberHeaderView)
            {
                viewportType = ViewportMemberType.ThumbnailViewer;
            }
            else if (header is ConnectDetectMemberHeaderView)
            {
                viewportType = ViewportMemberType.ConnectDetect;
            }
            else if (header is NotesMemberHeaderView)
            {
                viewportType = ViewportMemberType.Notes;
            }
            else if (header is ChannelLabelsMemberHeaderView)
            {
                viewportType = ViewportMemberType.ChannelLabels;
            }
            else if (header is MeasurementsMemberHeaderView)
            {
                viewportType = ViewportMemberType.Measurements;
            }
            else if (header is SerialDecodingTableMemberHeaderView)
            {
                viewportType = ViewportMemberType.SerialDecodingTable;
            }
            else if (header is AwgMemberHeaderView)
            {
                viewportType = ViewportMemberType.Awg;
            }
            else if (header is MasksMemberHeaderView)
            {
                viewportType = ViewportMemberType.Masks;
            }
            else if (header is InteractiveTestMemberHeaderView)
            {
                viewportType = ViewportMemberType.InteractiveTest;
            }
            var e = new ViewportHoverEventArgs(HoveredEvent, viewportType);
            RaiseEvent(e);
        }

        /// <summary>
        /// Finds the glyph elements by name. A template change replaces them, and this method
        /// reloads the fields.
        /// </summary>
        public override void OnApplyTemplate()
        {
            glyphTop = VisualTreeSearch.FindDescendantByName<FrameworkElement>(this, GlyphTop);
            glyphLeft = VisualTreeSearch.FindDescendantByName<FrameworkElement>(this, GlyphLeft);
            glyphCenter = VisualTreeSearch.FindDescendantByName<FrameworkElement>(this, GlyphCenter);
            glyphRight = VisualTreeSearch.FindDescendantByName<FrameworkElement>(this, GlyphRight);
            glyphBottom = VisualTreeSearch.FindDescendantByName<FrameworkElement>(this, GlyphBottom);
        }

        /// <summary>
        /// The property names come from the lambda expressions, so the registered names follow the
        /// CLR property names. Both routed events tunnel, so handlers on ancestors run before
        /// handlers on this control. IsOverlayActive defaults to true, and GlyphShape defaults to
        /// Center.
        /// </summary>
        static GlyphOverlay()
        {
            OverlayEnabledKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<GlyphOverlay>(e => e.OverlayEnabled), typeof(bool), typeof(GlyphOverlay), new PropertyMetadata(false));
            OverlayEnabledProperty = OverlayEnabledKey.DependencyProperty;

            DockPositionKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<GlyphOverlay>(e => e.DockPosition), typeof(DockPosition), typeof(GlyphOverlay),
            new PropertyMetadata(DockPosition.None));
            DockPositionProperty = DockPositionKey.DependencyProperty;

            DockRequestedEvent = EventManager.RegisterRoutedEvent("OverlayCreated", RoutingStrategy.Tunnel, typeof(DockRequestedHandler), typeof(GlyphOverlay));
            HoveredEvent = EventManager.RegisterRoutedEvent("Hoverd", RoutingStrategy.Tunnel, typeof(HoveredHandler), typeof(GlyphOverlay));

            GlyphShapeProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<GlyphOverlay>(e => e.GlyphShape), typeof(GlyphShape), typeof(GlyphOverlay), new PropertyMetadata(GlyphShape.Center));

            IsOverlayActiveProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<GlyphOverlay>(e => e.IsOverlayActive), typeof(bool), typeof(GlyphOverlay), new PropertyMetadata(true));
        }
    }
}
