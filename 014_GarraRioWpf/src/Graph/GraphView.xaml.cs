/*
 * WPF code-behind for a graph surface that displays bitmaps produced by a GraphViewModel and sends
 * pointer input back to that view model. When a GraphViewModel becomes the DataContext, its Image,
 * ClickInfoVisibility, TooltipLocation and Cursor values are each passed to AttachMethodUp
 * together with DrawImage, a tooltip-closing lambda, MoveTooltip or SetCurrentCursor. Size changes
 * push a device-pixel Size to the view model. Mouse, touch and stylus handlers scale positions
 * from DIPs to device pixels before executing view-model commands, and GetPoint scales back for
 * tooltip placement. Shared flags link the handlers: isTouch mutes graph touch and stylus input
 * while a floating container is pressed, isForce holds the cursor while touches are over an
 * element, and tooltipPadding switches between mouse and touch spacing.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ConverterSupport;
using GarraRio.Wpf.Controls;
using GarraRio.Wpf.Graph.Annotations;
using GarraRio.Wpf.Helpers.Definitions;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Extensions;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.Common.Types.Mouse;
using Velbebex.Common.Types.Touch;
using Velbebex.ViewModels.Graph;
using Cursors = NorleFen.Drawing.Cursors;
using Point = System.Windows.Point;

namespace GarraRio.Wpf.Graph
{
    /// <summary>
    /// Interaction logic for GraphView.xaml
    /// </summary>
    internal sealed partial class GraphView
    {
        /// <summary>
        /// Gap in DIPs kept between the zoom overview's right edge and the renderer's right edge.
        /// </summary>
        private const double RightPadding = 10;
        /// <summary>
        /// Longest wait, in milliseconds, for the bitmap back-buffer lock in DrawImage; if the lock
        /// is not obtained in that time, that frame's pixels are not written.
        /// </summary>
        private const double MaxUpdateTimeMs = 100;
        /// <summary>
        /// Subtracted from the control height to give TopPadding; for example, a height of 32 gives
        /// 27.
        /// </summary>
        private const int Spaces = 5;

        /// <summary>
        /// The registered name comes from GetPropertyNameFromTypedExpression applied to the
        /// ImagePosition lambda, and the default is an all-zero Thickness. Registration is static,
        /// so it happens once per type.
        /// </summary>
        private static readonly DependencyProperty ImagePositionProperty = DependencyProperty.Register(((Expression<Func<GraphView, object>>) ((GraphView view) => view.ImagePosition)).GetPropertyNameFromTypedExpression(), typeof(Thickness), typeof(GraphView), new UIPropertyMetadata(default(Thickness)));
        
        /// <summary>
        /// The image position.
        /// </summary>
        public Thickness ImagePosition
        {
            get { return (Thickness)GetValue(ImagePositionProperty); }
            private set { SetValue(ImagePositionProperty, value); }
        }

        /// <summary>
        /// Set only by OnDataContextChanged and null until a GraphViewModel arrives, which is why
        /// most handlers check it before executing commands.
        /// </summary>
        private GraphViewModel ViewModel;
        /// <summary>
        /// Cached back buffer shown by PixelRenderer; it is reused across frames while the incoming
        /// pixel size stays the same.
        /// </summary>
        private WriteableBitmap image;
        protected readonly PixelBitmapWrapper PixelRenderer;
        private Cursors currentCursorType;
        /// <summary>
        /// True while touches rest on an element wired to EnableForced; during that time
        /// SetCurrentCursor only records the requested cursor.
        /// </summary>
        private bool isForce = false;
        /// <summary>
        /// Set by the FloatingContainer handlers so that the graph's own touch and stylus handlers
        /// skip input belonging to the container.
        /// </summary>
        private bool isTouch = false;
        private readonly CompositeDisposable disposables;
        /// <summary>
        /// Distance in DIPs between the tooltip and the point or view edges: 7 after a mouse press
        /// and 4 after a touch or stylus press.
        /// </summary>
        private int tooltipPadding = 7;

        public GraphView()
        {
            InitializeComponent();
            PixelRenderer = new PixelBitmapWrapper(new Controls.OnPixelBitmap());
            // Inserted at index 0 so the bitmap is the first of ImageGrid's children and is drawn
            // beneath the elements declared in XAML.
            ImageGrid.Children.Insert(0, PixelRenderer.Element);

            disposables = new CompositeDisposable();
            // Only non-null GraphViewModel data contexts pass the filter, so clearing the
            // DataContext or setting another type leaves the previous ViewModel in place.
            disposables.Add(Observable.FromEventPattern<DependencyPropertyChangedEventHandler, DependencyPropertyChangedEventArgs>(
                    ev => DataContextChanged += ev,
                    ev => DataContextChanged -= ev)
                .Select(input => input.EventArgs.NewValue as GraphViewModel)
                .Where(viewModel => viewModel != null)
                .Subscribe(OnDataContextChanged));

            disposables.Add(Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(
                ev => Loaded += ev,
                ev => Loaded -= ev).Subscribe(_ => ResizeAndRedraw()));

            // Skips layout passes while the renderer still has zero width, then takes exactly one
            // pass. The ruler box is therefore centred once, as soon as a real width exists, and
            // Take(1) ends the subscription.
            disposables.Add(Observable.FromEventPattern(
                    ev => LayoutUpdated += ev,
                    ev => LayoutUpdated -= ev)
                .SkipWhile(_ => Math.Abs(PixelRenderer.ActualWidth) < double.Epsilon)
                .Take(1)
                .Subscribe(_ => RulerMeasurementBoxPosition()));

            // Unloading disposes every subscription made above; the AttachMethodUp results are
            // handed to the view model's ShouldDispose instead.
            disposables.Add(Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(
                ev => Unloaded += ev,
                ev => Unloaded -= ev).Subscribe(_ => Dispose()));
        }

        private void OnDataContextChanged(GraphViewModel viewModel)
        {
            ViewModel = viewModel;

            // Each AttachMethodUp result below is handed to ShouldDispose on the same view model.
            viewModel.ShouldDispose(viewModel.AttachMethodUp(() => viewModel.Image, DrawImage));

            viewModel.ShouldDispose(viewModel.AttachMethodUp(() => viewModel.ClickInfoVisibility,
                Visibility => InputTooltip.IsClosed = Visibility != true));

            viewModel.ShouldDispose(viewModel.AttachMethodUp(() => viewModel.TooltipLocation,
                image => MoveTooltip(GetPoint(image))));

            viewModel.ShouldDispose(viewModel.AttachMethodUp(
                () => viewModel.Cursor, SetCurrentCursor));
        }

        private void ResizeAndRedraw()
        {
            this.ResizeBoundsAndImage(ActualWidth, ActualHeight);
            // Closes the tooltip, whose anchors were computed for the old size, then requests a
            // redraw; nothing is executed when there is no ViewModel or no RequestRedraw command.
            InputTooltip.IsClosed = true;
            ViewModel?.RequestRedraw?.Execute(null);
        }

        private void Dispose()
        {
            disposables?.Dispose();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // Pushes the new size to the view model before the base handling, so every render-size
            // change yields a fresh pixel Size.
            ResizeBoundsAndImage(sizeInfo.NewSize.Width, sizeInfo.NewSize.Height);
            base.OnRenderSizeChanged(sizeInfo);
        }

        /// <summary>
        /// Resizes the bounds and set the size of OnScreenViewModel.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        private void ResizeBoundsAndImage(double width, double height)
        {
            // Rounds up so a fractional DIP size still covers the last partial device pixel. For
            // example, 100.4 DIP at scale 1.25 is 125.5, which becomes 126 px. Nothing is done
            // while no ViewModel is set.
            if (ViewModel == null) return;
            var pixelWidth = Math.Ceiling(width * ViewModel.ScaleFactorX);
            var pixelHeight = Math.Ceiling(height * ViewModel.ScaleFactorY);

            ViewModel.Size = new Velbebex.Common.Types.Drawing.Size((int) pixelWidth, (int) pixelHeight);
        }

        private void MoveTooltip(Point location)
        {
            // Runs synchronously on the tooltip's dispatcher at Render priority, so a caller on
            // another thread blocks until placement is done.
            InputTooltip.Dispatcher.Invoke(() =>
            {
                var width = InputTooltip.ActualWidth;
                var height = InputTooltip.ActualHeight;
                // Centres the tooltip on the point, then clamps it inside the view with
                // tooltipPadding on each side; when the view is too narrow, the right clamp wins.
                // Example: width 80, ActualWidth 400, padding 7: X 20 gives -20, clamped to 7; X
                // 390 gives 350, and 350+80 exceeds 393, so x becomes 313.
                var x = location.X - width/2.0;
                if(x < tooltipPadding)
                {
                    x = tooltipPadding;
                }
                if (x + width > ActualWidth - tooltipPadding)
                {
                    x = ActualWidth - tooltipPadding - width;
                }

                // Places the tooltip's bottom edge tooltipPadding above the point; if that crosses
                // the top, it goes tooltipPadding below instead. Example: height 30, padding 7, Y
                // 15 gives -22, so y becomes 22.
                var y = location.Y - height - tooltipPadding;
                if (y < 0)
                {
                    y = location.Y + tooltipPadding;
                }

                InputTooltip.LeftAnchor = x;
                InputTooltip.TopAnchor = y;
            }, DispatcherPriority.Render);
        }

        private Point GetPoint(Velbebex.Common.Types.Drawing.Point location)
        {
            // Divides by the scale factors and truncates to whole DIPs; at scale 1.5, (300, 151)
            // becomes (200, 100). Requires a ViewModel.
            return new Point((int)(location.X / ViewModel.ScaleFactorX), (int)(location.Y / ViewModel.ScaleFactorY));
        }

        /// <summary>
        /// Draws the specified image.
        /// </summary>
        /// <param name="image">The image.</param>
        private void DrawImage(IImage image)
        {
            // Null images are ignored and not disposed.
            if (image == null) return;

            // A bitmap is created only for the first frame or when the pixel dimensions change.
            // Its DPI of 96 times the scale makes it appear at the view's DIP size; for example,
            // 1250 px at scale 1.25 is 120 DPI, or 1000 DIPs.
            if (this.image == null || image.Width != this.image.PixelWidth || image.Height != this.image.PixelHeight)
            {
                this.image = new WriteableBitmap(
                    image.Width, image.Height,
                    96 * ViewModel.ScaleFactorX, 96 * ViewModel.ScaleFactorY,
                    PixelFormats.Bgra32, null);
                PixelRenderer.SetSource(this.image);
            }

            // Pixels are written only if the lock is obtained within MaxUpdateTimeMs; otherwise
            // the previous content stays on screen.
            if (this.image.TryLock(new Duration(TimeSpan.FromMilliseconds(MaxUpdateTimeMs))))
            {
                var rect = new Int32Rect(0, 0, this.image.PixelWidth, this.image.PixelHeight);
                // Copies the whole frame using a stride of Width*4 bytes, because Bgra32 uses four
                // bytes per pixel; the pixel data must supply Height rows of that stride.
                this.image.WritePixels(rect, image.GetPixelData(), image.Width*4, 0, 0);
                this.image.Unlock();
            }

            ((IDisposable)image).Dispose();
        }

        private void SetCurrentCursor(Cursors cursorType)
        {
            // The requested cursor is always recorded, so DisableForced can restore it when a
            // forced period ends.
            currentCursorType = cursorType;
            if (!isForce)
            {
                Cursor = GetCursor(cursorType);
            }
        }

        private static System.Windows.Input.Cursor GetCursor(Cursors cursorType)
        {
            // Values without a case fall back to Arrow; the hand and split cursors come from
            // CursorCache rather than the built-in set.
            var cursor = System.Windows.Input.Cursors.Arrow;
            switch (cursorType)
            {
                case Cursors.SizeNS:
                    cursor = System.Windows.Input.Cursors.SizeNS;
                    break;
                case Cursors.Cross:
                    cursor = System.Windows.Input.Cursors.Cross;
                    break;
                case Cursors.OpenHand:
                    cursor = CursorCache.HandOpenCursor;
                    break;
                case Cursors.ClosedHand:
                    cursor = CursorCache.HandClosedCursor;
                    break;
                case Cursors.HorizontalSplit:
                    cursor = CursorCache.HorizontalSplitCursor;
                    break;
                case Cursors.VerticalSplit:
                    cursor = CursorCache.VerticalSplitCursor;
                    break;
                case Cursors.IBeam:
                    cursor = System.Windows.Input.Cursors.IBeam;
                    break;
                case Cursors.Wait:
                    cursor = System.Windows.Input.Cursors.Wait;
                    break;
                case Cursors.SizeAll:
                    cursor = System.Windows.Input.Cursors.SizeAll;
                    break;
                case Cursors.SizeNWSE:
                    cursor = System.Windows.Input.Cursors.SizeNWSE;
                    break;
                case Cursors.SizeNESW:
                    cursor = System.Windows.Input.Cursors.SizeNESW;
                    break;
                case Cursors.SizeWE:
                    cursor = System.Windows.Input.Cursors.SizeWE;
                    break;
                case Cursors.Hand:
                    cursor = System.Windows.Input.Cursors.Hand;
                    break;
            }

            return cursor;
        }

        private void MouseMoveEvent(object sender, MouseEventArgs e)
        {
            // Mouse events promoted from stylus or touch carry a StylusDevice and are ignored
            // here, leaving them to the stylus and touch handlers so the view model does not
            // receive the same input twice.
            if (e.StylusDevice != null)
            {
                return;
            }

            Point location = e.GetPosition(this.GraphCanvas);
            // While the pointer is over the visible tooltip, MoveTooltip places the tooltip above
            // the pointer, or below it near the top edge.
            if (InitializeInputTooltip(location))
            {
                MoveTooltip(new Point(Convert.ToInt32(location.X), Convert.ToInt32(location.Y)));
            }

            var point = e.GetPosition(this);
            var drawingPoint = GetDrawingPoint(point);
            if (ViewModel == null) return;
            ViewModel.MouseEvent.Execute(new MouseInput(drawingPoint, MouseButtons.None, 0));
        }

        private void MouseDownEvent(object sender, MouseButtonEventArgs e)
        {
            // A press is ignored while any element already holds mouse capture, and also when it
            // is promoted from a stylus.
            if (Mouse.Captured != null || e.StylusDevice != null)
            {
                return;
            }

            // Capturing ImageGrid keeps move and release events arriving even if the pointer
            // leaves the view during a drag.
            Mouse.Capture(ImageGrid);

            tooltipPadding = 7;
            var point = e.GetPosition(this);
            var mousePos = GetDrawingPoint(point);

            if (ViewModel == null) return;
            // The flags combine phase and button; for example, a left press is Down | Left.
            ViewModel.MouseEvent.Execute(new MouseInput(mousePos, MouseButtons.Down | GetMouseButton(e), 0));
        }

        private void MouseUpEvent(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                return;
            }

            var point = e.GetPosition(this);
            var mousePos = GetDrawingPoint(point);

            ViewModel?.MouseEvent.Execute(new MouseInput(mousePos, MouseButtons.Up | GetMouseButton(e), 0));
            // Capture is released only when no button is still pressed, so releasing one of two
            // held buttons keeps the drag going.
            if ((GetChangedMouseButtonState(e) == MouseButtons.None))
            {
                Mouse.Capture(null);
            }

            // Marking the release handled while a tool is in progress stops it from routing
            // further.
            if (ViewModel != null)
            {
                if (ViewModel.IsToolInProgress)
                {
                    e.Handled = true;
                }
            }
        }

        private static MouseButtons GetChangedMouseButtonState(MouseEventArgs e)
        {
            // Checks left, then right, then middle, and each later pressed button replaces the
            // earlier one; with left and middle held, the result is Middle. The caller here only
            // tests for None.
            MouseButtons mouseButtons = MouseButtons.None;
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                mouseButtons = MouseButtons.Left;
            }
            if (e.RightButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                mouseButtons = MouseButtons.Right;
            }
            if (e.MiddleButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                mouseButtons = MouseButtons.Middle;
            }
            return mouseButtons;
        }

        private bool InitializeInputTooltip(Point location)
        {
            // The location must be in GraphCanvas coordinates, because GetVisualBounds reports
            // bounds in those coordinates.
            return GetVisualBounds(InputTooltip).Contains(location);
        }

        private Rect GetVisualBounds(FrameworkElement visual)
        {
            // The element must be a descendant of GraphCanvas, otherwise TransformToAncestor
            // throws. The rectangle spans the transformed top-left and bottom-right corners.
            var toCanvas = visual.TransformToAncestor(GraphCanvas);
            var topLeft = toCanvas.Transform(new Point(0, 0));
            var bottomRight = toCanvas.Transform(new Point(visual.ActualWidth, visual.ActualHeight));
            return new Rect(topLeft, bottomRight);
        }

        private static MouseButtons GetMouseButton(MouseButtonEventArgs e)
        {
            // Any unrecognised button maps to MouseButtons.None.
            switch (e.ChangedButton)
            {
                case MouseButton.Left:
                    return MouseButtons.Left;
                case MouseButton.Middle:
                    return MouseButtons.Middle;
                case MouseButton.Right:
                    return MouseButtons.Right;
                case MouseButton.XButton1:
                    return MouseButtons.XButton1;
                case MouseButton.XButton2:
                    return MouseButtons.XButton2;
                default:
                    return MouseButtons.None;
            }
        }

        private void MouseLeaveEvent(object sender, MouseEventArgs e)
        {
            if(ViewModel == null) return;
            // The sender is passed to the command, not a position.
            ViewModel.LeaveEvent.Execute(sender);
        }

        private void MouseEnterEvent(object sender, MouseEventArgs e)
        {
            if(ViewModel == null) return;
            ViewModel.EnterEvent.Execute(sender);
        }

        private void MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Point point = e.GetPosition(this);
            var mousePos = GetDrawingPoint(point);

            if (ViewModel == null) return;
            // A double click carries no button flags, only its position in device pixels.
            ViewModel.MouseDoubleClick.Execute(new MouseInput(mousePos, MouseButtons.None, 0));
        }

        private void MouseWheelEvent(object sender, MouseWheelEventArgs e)
        {
            Point point = e.GetPosition(this);

            var mousePos = GetDrawingPoint(point);

            if(ViewModel == null) return;
            // The raw wheel Delta is passed through; it is usually a multiple of 120 per notch,
            // and its sign gives the direction.
            ViewModel.WheelScrollEvent.Execute(new MouseInput(mousePos, MouseButtons.None, e.Delta));
        }

        private void ClearMouseMoveEventHandled(object sender, MouseEventArgs e)
        {
            // Only mouse moves promoted from stylus or touch are considered; genuine mouse moves
            // pass through untouched.
            if (e.StylusDevice == null)
            {
                return;
            }

            // While a tool is in progress, these promoted moves are marked handled unless they
            // come through a FloatingContainer.
            if (ViewModel?.IsToolInProgress == true && !(sender is FloatingContainer))
            {
                e.Handled = true;
            }
        }

        private void TouchLeave(object sender, TouchEventArgs e)
        {
            // A leave right after a floating-container press only clears isTouch and is not
            // forwarded, so the next touch on the graph is processed normally.
            if (isTouch)
            {
                isTouch = false;
                return;
            }

            e.Handled = true;

            if (ViewModel == null) return;
            ViewModel.TouchLeaveEvent.Execute(GetTouchInput(e));
        }

        private void TouchMove(object sender, TouchEventArgs e)
        {
            // Moves are dropped while a floating container holds the touch.
            if (isTouch)
                return;

            var touchInput = GetTouchInput(e);
            var touchLocation = touchInput.TouchLocation;

            // Avoids covering the contact with the tooltip, as the mouse path does, using the
            // touch location converted back from device pixels.
            if (InitializeInputTooltip(e.GetTouchPoint(this).Position))
            {
                //the point is over visible tooltip
                MoveTooltip(GetPoint(touchLocation));
            }

            // Marked handled before the null check, so the move stops routing even when no view
            // model is set.
            e.Handled = true;

            if (ViewModel == null) return;
            ViewModel.TouchMoveEvent.Execute(touchInput);
        }

        private void TouchDown(object sender, TouchEventArgs e)
        {
            if (isTouch)
                return;

            e.Handled = true;

            // Touch presses use the tighter 4 DIP tooltip padding.
            tooltipPadding = 4;

            if (ViewModel == null) return;
            // A touch press reaches the view model as TouchEnterEvent; no separate down command is
            // used.
            ViewModel.TouchEnterEvent.Execute(GetTouchInput(e));
        }

        private void StylusDown(object sender, StylusDownEventArgs e)
        {
            if (isTouch)
                return;

            // Mirrors TouchDown, but with the stylus device's id.
            e.Handled = true;

            tooltipPadding = 4;

            if (ViewModel == null) return;
            ViewModel.TouchEnterEvent.Execute(GetStylusInput(e));
        }

        private void StylusMove(object sender, StylusEventArgs e)
        {
            // Marked handled before any other check, so every pen move stops routing here,
            // including hovering.
            e.Handled = true;

            // Moves of a pen hovering above the surface are not forwarded; only moves made in
            // contact are.
            if (e.InAir)
                return;

            if (isTouch)
                return;

            var stylusInput = GetStylusInput(e);
            var touchLocation = stylusInput.TouchLocation;


            if (InitializeInputTooltip(e.GetPosition(this)))
            {
                MoveTooltip(GetPoint(touchLocation));
            }

            if (ViewModel == null) return;
            ViewModel.TouchMoveEvent.Execute(stylusInput);
        }

        private void StylusLeave(object sender, StylusEventArgs e)
        {
            // As in TouchLeave, the first leave after a floating-container press only clears
            // isTouch.
            if (isTouch)
            {
                isTouch = false;
                return;
            }

            e.Handled = true;

            if (ViewModel == null) return;
            ViewModel.TouchLeaveEvent.Execute(GetStylusInput(e));
        }

        private void StylusUp(object sender, StylusEventArgs e)
        {
            // A lift after a floating-container press only clears isTouch.
            if (isTouch)
            {
                isTouch = false;
                return;
            }
            // The lift is marked handled only while a tool is in progress, and it reaches the view
            // model as TouchLeaveEvent.
            if (ViewModel != null)
            {
                if (ViewModel.IsToolInProgress)
                {
                    e.Handled = true;
                }
            }

            if (ViewModel == null) return;
            ViewModel.TouchLeaveEvent.Execute(GetStylusInput(e));
        }

        private void FloatingContainerStylusDown(object sender, System.Windows.Input.StylusDownEventArgs e)
        {
            // These four handlers bracket a press on the floating container with isTouch, which
            // the graph's touch and stylus handlers read.
            isTouch = true;
        }

        private void FloatingContainerStylusUp(object sender, System.Windows.Input.StylusEventArgs e)
        {
            isTouch = false;
        }

        private void FloatingContainerTouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            isTouch = true;
        }

        private void FloatingContainerTouchUp(object sender, System.Windows.Input.TouchEventArgs e)
        {
            isTouch = false;
        }

        private void RulerMeasurementBoxOnOpened(object sender, RoutedEventArgs e)
        {
            RulerMeasurementBoxPosition();
        }

        private void RulerMeasurementBoxPosition()
        {
            // Centres the ruler box over the renderer, rounded to whole DIPs, with TopPadding as
            // its top margin; a renderer width of 800 and a body width of 200 give 400 - 100 =
            // 300.
            var gridWidth = PixelRenderer.ActualWidth / 2;
            var rulerWidth = RulerMeasurementBox.BodyContentControl.ActualWidth/2;
            var xPosition = gridWidth - rulerWidth;

            xPosition = Math.Round(xPosition);

            RulerMeasurementBox.ConstrainedMargin = new Thickness(xPosition, TopPadding, 0, 0);
        }

        private void ZoomOverviewOnOpened(object sender, RoutedEventArgs e)
        {
            // Places the box a third of the way down the renderer, never above TopPadding, with
            // its right edge RightPadding from the renderer's edge. Example: height 600, body
            // height 150, width 800, body width 250 give y = 200 - 50 = 150 and x = 800 - 250 - 10
            // = 540.
            var yPosition = Math.Max(TopPadding, PixelRenderer.ActualHeight/ 3 - ZoomOverview.BodyContentControl.ActualHeight/ 3);
            ZoomOverview.ConstrainedMargin = new Thickness(PixelRenderer.ActualWidth - ZoomOverview.BodyContentControl.ActualWidth - RightPadding, yPosition, 0, 0);
        }

        /// <summary>
        /// The unboxing cast requires ControlHeightProperty to hold an int on this element.
        /// </summary>
        private int TopPadding => (int) GetValue(Dimensions.ControlHeightProperty) - Spaces;

        private TouchInput GetTouchInput(TouchEventArgs e)
        {
            var point = e.GetTouchPoint(this);
            // Positions are taken relative to this view and converted to device pixels; the device
            // Id identifies the contact.
            return GetTouchInput(point.Position, e.TouchDevice.Id);
        }

        private TouchInput GetStylusInput(StylusEventArgs e)
        {
            var point = e.GetPosition(this);
            // StylusDevice must be present; its id takes the place of a touch id.
            return GetTouchInput(point, e.StylusDevice.Id);
        }

        private TouchInput GetTouchInput(Point point, int id)
        {
            return new TouchInput(GetDrawingPoint(point), id);
        }

        private void EnableForced(object sender, System.Windows.Input.TouchEventArgs e)
        {
            // Clears the local Cursor and sets isForce, so later cursor requests from the view
            // model are recorded but not applied.
            Cursor = null;
            isForce = true;
        }

        private void DisableForced(object sender, System.Windows.Input.TouchEventArgs e)
        {
            // Restores the last requested cursor only once no touch remains over the sender; a
            // sender that is not a UIElement changes nothing.
            if (sender is UIElement element && !element.AreAnyTouchesOver)
            {
                isForce = false;
                Cursor = GetCursor(currentCursorType);
            }
        }

        private Velbebex.Common.Types.Drawing.Point GetDrawingPoint(Point location)
        {
            // Multiplies DIPs by the scale factors and truncates, using a factor of 1 when no
            // ViewModel is set; at scale 1.25, X 200.7 gives 250.875 and then 250.
            return new Velbebex.Common.Types.Drawing.Point((int)(location.X * (ViewModel?.ScaleFactorX ?? 1)),
                (int)(location.Y * (ViewModel?.ScaleFactorY ?? 1)));
        }

        private void ReferenceClickHandler(object sender, MouseButtonEventArgs e)
        {
            // Reacts only when the sender is this view itself.
            if (!(sender is GraphView))
            {
                return;
            }

            if (TextAnnotationControl == null || TextAnnotationControl.Items.Count <= 0)
            {
                return;
            }

            // Every annotation whose Grid content contains the click is selected, not only the
            // first; annotations already selected are left alone.
            foreach (var item in TextAnnotationControl.Items)
            {
                // Items with no generated ContentPresenter yet are skipped, since
                // ContainerFromItem returns null for them.
                if (!(TextAnnotationControl.ItemContainerGenerator.ContainerFromItem(item) is ContentPresenter itemContainer))
                {
                    continue;
                }

                var textAnnotation = FindVisualChild<TextAnnotationView>(itemContainer);
                
                if (textAnnotation.Content is Grid content)
                {
                    var absolutePosition = GetVisualBounds(content);
                    var clicked = absolutePosition.Contains(e.GetPosition(this));
                    if (clicked && !textAnnotation.Selected)
                    {
                        textAnnotation.SelectAnnotation();
                    }
                }
            }
        }

        private static T FindVisualChild<T>(DependencyObject depObj) where T : DependencyObject
        {
            // Depth-first search that tests each child before descending into it, returning the
            // first match in that order, or null if there is none.
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);
                if (child is T childOfType)
                {
                    return childOfType;
                }
                
                var result = FindVisualChild<T>(child);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }
    }
}
