/*
 * Shows a graph image that the view model renders, drawn into a Bgra32 WriteableBitmap, and sends
 * pointer input back to the view model in device pixels. When the DataContext becomes an
 * AwgGraphViewModel, the control subscribes to image and cursor-flag changes. Each new image is
 * copied into the bitmap, which is rebuilt when the pixel size changes, and the image is then
 * disposed. Layout size and mouse or stylus positions are multiplied by ScaleFactorX/Y and rounded
 * up before they reach the view model. The stylusActive flag stops mouse moves from reporting
 * positions while a stylus is down.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ConverterSupport;
using GarraRio.Wpf.Controls;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Awg;

namespace GarraRio.Wpf.Awg;

internal sealed partial class AwgGraphView : UserControl
{
    /// <summary>
    /// Set on stylus down and cleared on stylus up or leave; while it is true, OnMouseMove skips
    /// position updates so touch input is not reported a second time as mouse movement.
    /// </summary>
    private bool stylusActive;
    /// <summary>
    /// Reused across frames while its pixel size matches the incoming image; cleared on unload.
    /// </summary>
    private WriteableBitmap bitmap;
    private AwgGraphViewModel viewModel;
    public AwgGraphView()
    {
        InitializeComponent();
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
    {
        // Any other DataContext type leaves viewModel null, and no subscriptions are made.
        viewModel = args.NewValue as AwgGraphViewModel;
        if (viewModel == null)
        {
            return;
        }
        viewModel.ShouldDispose(viewModel.AttachMethodUp<AwgGraphViewModel, IImage>(() => viewModel.Image, OnImageChanged));
        // Both cursor flags share one handler because UpdateCursor reads both flags on every call.
        viewModel.ShouldDispose(viewModel.AttachMethodUp<AwgGraphViewModel, bool>(() => viewModel.ShowCrossCursor, OnCursorFlagChanged));
        viewModel.ShouldDispose(viewModel.AttachMethodUp<AwgGraphViewModel, bool>(() => viewModel.ShowHandCursor, OnCursorFlagChanged));
    }

    private void OnImageChanged(IImage image)
    {
        if (image == null)
        {
            return;
        }
        // A control that is not loaded disposes the image without drawing it, so every non-null
        // image is disposed on both paths.
        if (!base.IsLoaded)
        {
            ((IDisposable)image).Dispose();
        }
        else
        {
            if (bitmap == null || image.Width != bitmap.PixelWidth || image.Height != bitmap.PixelHeight)
            {
                // DPI is 96 times the scale factor so that the device-sized bitmap maps back to
                // layout units; for example, scale 1.5 gives 144 DPI, and a 300-pixel-wide image
                // displays 200 units wide.
                bitmap = new WriteableBitmap(image.Width, image.Height, 96.0 * viewModel.ScaleFactorX, 96.0 * viewModel.ScaleFactorY, PixelFormats.Bgra32, null);
                PixelBitmap.Source = bitmap;
            }
            // Waits at most 15 ms for the lock; if the lock is not taken, this frame is skipped
            // but the image is still disposed.
            if (bitmap.TryLock(new Duration(TimeSpan.FromMilliseconds(15.0))))
            {
                Int32Rect val = new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight);
                // Stride is width times 4 because Bgra32 uses four bytes per pixel; a
                // 200-pixel-wide image has 800-byte rows.
                bitmap.WritePixels(val, image.GetPixelData(), image.Width * 4, 0, 0);
                bitmap.Unlock();
            }
            ((IDisposable)image).Dispose();
        }
    }

    private void OnCursorFlagChanged(bool value)
    {
        UpdateCursor();
    }

    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
        UpdateSize(sizeInfo.NewSize.Width, sizeInfo.NewSize.Height);
        base.OnRenderSizeChanged(sizeInfo);
    }

    private void UpdateSize(double width, double height)
    {
        // Rounds up to whole device pixels: a width of 100.4 at scale 1.25 gives 125.5, which
        // becomes 126.
        double deviceWidth = global::System.Math.Ceiling(width * viewModel.ScaleFactorX);
        double deviceHeight = global::System.Math.Ceiling(height * viewModel.ScaleFactorY);
        viewModel.Size = new global::Velbebex.Common.Types.Drawing.Size((int)deviceWidth, (int)deviceHeight);
    }

    private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs args)
    {
        viewModel.MouseLeftButtonDown.Execute(null);
        // Capturing the mouse keeps move and up events going to the bitmap even if the pointer
        // leaves it while the button is held.
        Mouse.Capture(PixelBitmap);
    }

    private void OnMouseMove(object sender, MouseEventArgs args)
    {
        if (!stylusActive)
        {
            Point position = args.GetPosition(PixelBitmap);
            UpdateMousePosition(position);
        }
    }

    private void UpdateMousePosition(Point point)
    {
        viewModel.MousePosition = ToDevicePoint(point);
    }

    private global::Velbebex.Common.Types.Drawing.Point ToDevicePoint(Point point)
    {
        // Uses the same rounding up as UpdateSize; for example, 10.2 × 1.5 = 15.3, which becomes
        // 16.
        int x = (int)global::System.Math.Ceiling(point.X * viewModel.ScaleFactorX);
        int y = (int)global::System.Math.Ceiling(point.Y * viewModel.ScaleFactorY);
        return new global::Velbebex.Common.Types.Drawing.Point(x, y);
    }

    private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs args)
    {
        viewModel.MouseLeftButtonUp.Execute(null);
        Mouse.Capture(null);
    }

    private void OnMouseEnter(object sender, MouseEventArgs args)
    {
        Point position = args.GetPosition(PixelBitmap);
        // Replays the current button state on entry so the view model's pressed state matches a
        // button pressed or released outside the graph.
        if ((args.LeftButton & global::System.Windows.Input.MouseButtonState.Pressed) == global::System.Windows.Input.MouseButtonState.Pressed)
        {
            viewModel.MouseLeftButtonDown.Execute(null);
        }
        else
        {
            viewModel.MouseLeftButtonUp.Execute(null);
        }
        UpdateMousePosition(position);
        viewModel.MouseOverGraph = true;
    }

    private void UpdateCursor()
    {
        // The cross cursor takes priority over the hand cursor; with neither flag set, the cursor
        // falls back to the arrow.
        if (viewModel.ShowCrossCursor)
        {
            this.Cursor = global::System.Windows.Input.Cursors.Cross;
        }
        else
        {
            if (viewModel.ShowHandCursor)
            {
                this.Cursor = CursorCache.HandOpenCursor;
            }
            else
            {
                this.Cursor = global::System.Windows.Input.Cursors.Arrow;
            }
        }
    }

    private void OnMouseLeave(object sender, MouseEventArgs args)
    {
        Point position = args.GetPosition(PixelBitmap);
        UpdateMousePosition(position);
        viewModel.MouseOverGraph = false;
    }

    private void GridStylusDown(object sender, StylusDownEventArgs args)
    {
        stylusActive = true;
        // Stylus positions are taken relative to this control, while mouse positions are taken
        // relative to PixelBitmap.
        Point point = args.GetPosition(this);
        // Releases any mouse capture so the touch gesture is not tied to an earlier mouse press.
        Mouse.Capture(null);
        viewModel.TouchDown.Execute(ToDevicePoint(point));
    }

    private void GridStylusMove(object sender, StylusEventArgs args)
    {
        Point point = args.GetPosition(this);
        global::Velbebex.Common.Types.Drawing.Point touchPosition = ToDevicePoint(point);
        viewModel.TouchPosition = touchPosition;
    }

    private void GridStylusLeave(object sender, StylusEventArgs args)
    {
        // TouchUp runs only after a stylus down was seen, so a stylus passing by without contact
        // sends nothing.
        if (stylusActive)
        {
            viewModel.TouchUp.Execute(null);
            stylusActive = false;
        }
        args.Handled = true;
    }

    private void GridStylusUp(object sender, StylusEventArgs args)
    {
        viewModel.TouchUp.Execute(null);
        args.Handled = true;
        stylusActive = false;
    }

    private void OnMouseWheel(object sender, MouseWheelEventArgs args)
    {
        // A zero delta runs neither wheel command.
        if (args.Delta > 0)
        {
            viewModel.MouseWheelUp.Execute(null);
        }
        else
        {
            if (args.Delta < 0)
            {
                viewModel.MouseWheelDown.Execute(null);
            }
        }
    }

    private void OnPreviewMouseDown(object sender, MouseButtonEventArgs args)
    {
        // Mouse events raised from stylus input are marked handled so only the stylus handlers act
        // on them, unless the sender is a FloatingContainer.
        if (args.StylusDevice != null && !(sender is FloatingContainer))
        {
            args.Handled = true;
        }
    }

    private void OnPreviewMouseMove(object sender, MouseEventArgs args)
    {
        if (args.StylusDevice != null && !(sender is FloatingContainer))
        {
            args.Handled = true;
        }
    }

    private void OnPreviewMouseUp(object sender, MouseButtonEventArgs args)
    {
        if (args.StylusDevice != null && !(sender is FloatingContainer))
        {
            args.Handled = true;
        }
    }

    private void OnLoaded(object sender, RoutedEventArgs args)
    {
        // Reports the laid-out size once loaded, using the same scaling as OnRenderSizeChanged.
        UpdateSize(base.ActualWidth, base.ActualHeight);
    }

    private void OnUnloaded(object sender, RoutedEventArgs args)
    {
        // The next image after a reload creates a new bitmap and assigns it to PixelBitmap.Source
        // again.
        bitmap = null;
    }
}
