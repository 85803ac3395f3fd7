namespace GarraRio.Wpf.Graph
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    using GarraRio.Wpf.Controls;

    using Velbebex.Common.Types.Drawing;
    using Velbebex.Common.Types.Drawing.Interfaces;
    using Velbebex.Common.Types.Engineering;
    using Velbebex.Common.Types.Mouse;
    using Velbebex.Common.Types.Tracer;
    using Velbebex.MVVM.Base;
    using Velbebex.MVVM.Interfaces;
    using Velbebex.MVVM.IoC;
    using Velbebex.Services.Converters;
    using Velbebex.Services.Engineering;
    using Velbebex.ViewModels.Graph;

    using Point = Velbebex.Common.Types.Drawing.Point;
    using Size = Velbebex.Common.Types.Drawing.Size;
    using ZoomOverviewViewModel = Velbebex.ViewModels.Graph.ZoomOverviewViewModel;

    /// <summary>
    /// The zoom overview view.
    /// </summary>
    internal sealed partial class ZoomOverviewView : UserControl
    {
        /// <summary>
        /// The synchronizer.
        /// </summary>
        private static readonly ISynchronizer Synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("Main");

        /// <summary>
        /// The horizontal zoom factor.
        /// </summary>
        private double xZoomFactor = MajorConstants.ValueOne;

        /// <summary>
        /// The vertical zoom factor.
        /// </summary>
        private double yZoomFactor = MajorConstants.ValueOne;

        /// <summary>
        /// The view model.
        /// </summary>
        private ZoomOverviewViewModel viewModel;

        /// <summary>
        /// The writable bitmap.
        /// </summary>
        private WriteableBitmap bitmap;

        /// <summary>
        /// The width.
        /// </summary>
        private int width;

        /// <summary>
        /// The height.
        /// </summary>
        private int height;

        /// <summary>
        /// Initializes a new instance of the <see cref="ZoomOverviewView"/> class.
        /// </summary>
        public ZoomOverviewView()
        {
            this.InitializeComponent();

            this.Loaded += this.OnLoaded;
            this.DataContextChanged += this.OnDataContextChanged;
        }

        /// <inheritdoc />
        protected override void OnDpiChanged(DpiScale oldDpi, DpiScale newDpi)
        {
            base.OnDpiChanged(oldDpi, newDpi);

            // The canvas size in device-independent units stays the same when the pixel density
            // changes, so no SizeChanged fires; rescaling here keeps the device pixel size sent to
            // the view model in step with the new density.
            this.Scale(this.ZoomOverviewCanvas.ActualWidth, this.ZoomOverviewCanvas.ActualHeight);
        }

        /// <summary>
        /// The scale.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        private void Scale(double width, double height)
        {
            var source = PresentationSource.FromVisual(this.ZoomOverviewCanvas);
            // M11 and M22 are the device pixels per device-independent unit, for example 1.5 at
            // 144 dpi; they fall back to one before the control is attached to a presentation
            // source.
            this.xZoomFactor = source?.CompositionTarget?.TransformToDevice.M11 ?? MajorConstants.ValueOne;
            this.yZoomFactor = source?.CompositionTarget?.TransformToDevice.M22 ?? MajorConstants.ValueOne;

            // Rounding up makes the preview cover the whole canvas, for example 101.3 units at
            // factor 1.5 gives 151.95 and so 152 pixels.
            var workingWidth = (int)Math.Ceiling(width * this.xZoomFactor);
            var workingHeight = (int)Math.Ceiling(height * this.yZoomFactor);

            // Sending the same size again is skipped, because a new Size may trigger a fresh
            // render in the view model.
            if (workingWidth == this.width && workingHeight == this.height)
            {
                return;
            }

            if (this.viewModel is null)
            {
                return;
            }

            this.width = workingWidth;
            this.height = workingHeight;
            // A ZoomOverviewViewModel is set as DataContext when this line runs.
            this.viewModel.Size = new Size(this.width, this.height);
        }

        /// <summary>
        /// The to point.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>The <see cref="Point"/>.</returns>
        private Point ToPoint(double x, double y)
        {
            // Mouse positions are turned into device pixels so they match the pixel grid of the
            // image the view model renders. The fractional part is cut off, for example 10.7 at
            // factor 1.5 gives 16.
            return new Point((int)(x * this.xZoomFactor), (int)(y * this.yZoomFactor));
        }

        /// <summary>
        /// The on size changed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.Scale(e.NewSize.Width, e.NewSize.Height);
        }

        /// <summary>
        /// The draw image.
        /// </summary>
        /// <param name="image">The image.</param>
        private void DrawImage(IImage image)
        {
            if (image is null)
            {
                return;
            }

            // The bitmap is made again only when the image size changes; otherwise the same bitmap
            // is written in place, which keeps the Source binding unchanged.
            if (this.bitmap is null || image.Width != this.bitmap.PixelWidth || image.Height != this.bitmap.PixelHeight)
            {
                // At 96 dpi one bitmap pixel equals one device-independent unit; the OnPixelBitmap
                // control shows it on the device pixel grid.
                this.bitmap = new WriteableBitmap(image.Width, image.Height, 96, 96, PixelFormats.Bgra32, null);
                this.ZoomOverviewImage.Source = this.bitmap;
            }

            // If the lock is not gained within 50 milliseconds this frame is dropped, yet the
            // image is still disposed below.
            if (this.bitmap.TryLock(TimeSpan.FromMilliseconds(50)))
            {
                var dirtyRect = new Int32Rect(0, 0, this.bitmap.PixelWidth, this.bitmap.PixelHeight);
                // The stride is four bytes per pixel, matching Bgra32.
                this.bitmap.WritePixels(dirtyRect, (Array)image.GetPixelData(), image.Width * 4, 0, 0);
                this.bitmap.Unlock();
            }

            // This view takes ownership of each image it receives and disposes it after copying.
            image.Dispose();
        }

        /// <summary>
        /// The change cursor.
        /// </summary>
        /// <param name="cursor">The cursor.</param>
        private void ChangeCursor(NorleFen.Drawing.Cursors cursor)
        {
            this.Cursor = GetCursor(cursor);
        }

        /// <summary>
        /// The get cursor.
        /// </summary>
        /// <param name="cursor">The cursor.</param>
        /// <returns>The <see cref="Cursor"/>.</returns>
        private static Cursor GetCursor(NorleFen.Drawing.Cursors cursor)
        {
            switch (cursor)
            {
                case NorleFen.Drawing.Cursors.VScroll:
                case NorleFen.Drawing.Cursors.SizeNS:
                    return Cursors.SizeNS;

                case NorleFen.Drawing.Cursors.Hand:
                case NorleFen.Drawing.Cursors.ScrollHand:
                    return Cursors.Hand;

                case NorleFen.Drawing.Cursors.IBeam:
                    return Cursors.IBeam;

                case NorleFen.Drawing.Cursors.Wait:
                    return Cursors.Wait;

                case NorleFen.Drawing.Cursors.SizeAll:
                    return Cursors.SizeAll;

                case NorleFen.Drawing.Cursors.SizeNWSE:
                    return Cursors.SizeNWSE;

                case NorleFen.Drawing.Cursors.SizeNESW:
                    return Cursors.SizeNESW;

                case NorleFen.Drawing.Cursors.HScroll:
                case NorleFen.Drawing.Cursors.SizeWE:
                    return Cursors.SizeWE;

                default:
                    return Cursors.Arrow;
            }
        }

        /// <summary>
        /// The on mouse move.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void ImageOnMouseMove(object sender, MouseEventArgs e)
        {
            var position = e.GetPosition(this.ZoomOverviewImage);
            // Only the left button counts as held during a move; other buttons are reported as
            // none.
            var button = Mouse.LeftButton == MouseButtonState.Pressed ? MouseButtons.Primary : MouseButtons.None;

            this.viewModel?.MouseEvent.Execute(new MouseInput(this.ToPoint(position.X, position.Y), button, 1));
        }

        /// <summary>
        /// The on mouse down.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void ImageOnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A second press while the mouse is already captured, by this image or any other
            // element, is ignored, so a drag is not restarted.
            if (Mouse.Captured is not null)
            {
                return;
            }

            Mouse.Capture(this.ZoomOverviewImage);

            var position = e.GetPosition(this.ZoomOverviewImage);
            var point = this.ToPoint(position.X, position.Y);

            this.viewModel?.MouseEvent.Execute(new MouseInput(point, MouseButtons.Down | this.GetMouseButton(e), 1));
        }

        /// <summary>
        /// The on mouse up.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void ImageOnMouseUp(object sender, MouseButtonEventArgs e)
        {
            var position = e.GetPosition(this.ZoomOverviewImage);
            var point = this.ToPoint(position.X, position.Y);

            this.viewModel?.MouseEvent.Execute(new MouseInput(point, MouseButtons.Up | this.GetMouseButton(e), 1));

            // Capture is released only once no button is still held, so a drag with several
            // buttons keeps receiving events until the last one is released.
            if (this.GetPressedButton(e) == MouseButtons.None)
            {
                Mouse.Capture(null);
            }
        }

        /// <summary>
        /// The on mouse enter.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void ImageOnMouseEnter(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// The on mouse leave.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void ImageOnMouseLeave(object sender, MouseEventArgs e)
        {
            var position = e.GetPosition(this.ZoomOverviewImage);
            var point = this.ToPoint(position.X, position.Y);

            this.viewModel?.MouseEvent.Execute(new MouseInput(point, MouseButtons.None, 1));
        }

        /// <summary>
        /// The get pressed button.
        /// </summary>
        /// <param name="e">The e.</param>
        /// <returns>The <see cref="MouseButtons"/>.</returns>
        private MouseButtons GetPressedButton(MouseButtonEventArgs e)
        {
            // When more than one button is held, the last check wins: middle over right over left.
            var button = MouseButtons.None;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                button = MouseButtons.Primary;
            }

            if (e.RightButton == MouseButtonState.Pressed)
            {
                button = MouseButtons.Secondary;
            }

            if (e.MiddleButton == MouseButtonState.Pressed)
            {
                button = MouseButtons.Ternary;
            }

            return button;
        }

        /// <summary>
        /// The get mouse button.
        /// </summary>
        /// <param name="e">The e.</param>
        /// <returns>The <see cref="MouseButtons"/>.</returns>
        private MouseButtons GetMouseButton(MouseButtonEventArgs e)
        {
            switch (e.ChangedButton)
            {
                case MouseButton.Left:
                    return MouseButtons.Primary;

                case MouseButton.Middle:
                    return MouseButtons.Ternary;

                case MouseButton.Right:
                    return MouseButtons.Secondary;

                default:
                    return MouseButtons.None;
            }
        }

        /// <summary>
        /// The image on mouse wheel.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void ImageOnMouseWheelX(object sender, MouseWheelEventArgs e)
        {
            // Any delta that is not positive, zero included, counts as zoom out.
            if (e.Delta > 0)
            {
                this.viewModel.ZoomInX.Execute(null);
            }
            else
            {
                this.viewModel.ZoomOutX.Execute(null);
            }

            // Marking the event handled stops the slider and its parents from also scrolling on
            // the same wheel turn.
            e.Handled = true;
        }

        /// <summary>
        /// The image on mouse wheel.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void ImageOnMouseWheelY(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
            {
                this.viewModel.ZoomInY.Execute(null);
            }
            else
            {
                this.viewModel.ZoomOutY.Execute(null);
            }

            e.Handled = true;
        }

        /// <summary>
        /// The on mouse button release.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void OnMouseButtonRelease(object sender, MouseButtonEventArgs e)
        {
            this.viewModel?.ZoomSliderButtonRelease.Execute(MouseButtons.Up);
        }

        /// <summary>
        /// The on data context changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A DataContext of another type leaves viewModel null, and the handlers that use "?."
            // then do nothing.
            this.viewModel = e.NewValue as ZoomOverviewViewModel;

            if (this.viewModel is null)
            {
                return;
            }

            // The subscriptions are handed to the view model, which disposes them, so this view
            // keeps no handles of its own.
            this.viewModel.ShouldDispose(this.viewModel.AttachMethodUp(() => this.viewModel.Image, this.DrawImage));
            this.viewModel.ShouldDispose(this.viewModel.AttachMethodUp(() => this.viewModel.Cursor, this.ChangeCursor));

            this.width = 0;
            this.height = 0;
            this.Scale(this.ZoomOverviewCanvas.ActualWidth, this.ZoomOverviewCanvas.ActualHeight);
        }

        /// <summary>
        /// The on loaded.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.Scale(this.ZoomOverviewCanvas.ActualWidth, this.ZoomOverviewCanvas.ActualHeight);
        }
    }
}
