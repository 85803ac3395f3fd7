using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Diagnostics.CodeAnalysis;
using Velbebex.Common.Types;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Masks;

namespace GarraRio.Wpf.Masks;

/// <summary>
/// Interaction logic for MasksGraphView.xaml
/// </summary>
internal partial class MasksGraphView
{
    public MasksGraphView()
    {
        this.InitializeComponent();
    }

    private MasksGraphViewModel? viewModel;

    private WriteableBitmap? bitmap;

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        this.viewModel = e.NewValue as MasksGraphViewModel;

        if (this.viewModel is null)
        {
            return;
        }

        // The subscription is handed to the view model to dispose, so repeated DataContext changes
        // add a subscription each time.
        this.viewModel.ShouldDispose(this.viewModel.AttachMethodUp(() => this.viewModel.Image, this.OnNewImage));
    }

    private void OnNewImage(Velbebex.Common.Types.Drawing.Interfaces.IImage? image)
    {
        if (image is null)
        {
            return;
        }

        // Images arriving while unloaded are dropped but still disposed, since each image must be
        // disposed by this handler.
        if (!this.IsLoaded)
        {
            image.Dispose();
            return;
        }

        //If the new pixels will not fit in the original bitmap (makes new one)
        //or if we don't have a bitmap it means we need to make a new one, then add pixels
        if (this.bitmap is null || image.Width != this.bitmap.PixelWidth || image.Height != this.bitmap.PixelHeight)
        {
            // DPI is 96 times the scale factor so the pixel-sized bitmap fills the display size;
            // for example a 1.5 factor gives 144 DPI, and 300 pixels show as 200 units.
            this.bitmap = new WriteableBitmap(image.Width, image.Height, 96.0 * this.viewModel.ScaleFactorX, 96.0 * this.viewModel.ScaleFactorY, PixelFormats.Bgra32, null);

            this.PixelBitmap.Source = this.bitmap;
        }

        // If the lock is not won within one millisecond the frame is skipped rather than blocking
        // the UI thread.
        if (this.bitmap.TryLock(new Duration(TimeSpan.FromMilliseconds(1))))
        {
            // set the target invalidation area - the whole image
            var area = new Int32Rect(0, 0, this.bitmap.PixelWidth, this.bitmap.PixelHeight);

            //Write new pixels
            this.bitmap.WritePixels(area, image.GetPixelData(), image.Width * 4, 0, 0);

            this.bitmap.Unlock();
        }

        image.Dispose();
    }

    /// <summary>Raises the <see cref="E:System.Windows.UIElement.RenderSizeChanged" /> event.</summary>
    /// <param name="sizeInfo">
    /// Details of the old and new size involved in the change.
    /// </param>
    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
        this.UpdateImageDimensions(sizeInfo.NewSize.Width, sizeInfo.NewSize.Height);

        base.OnRenderSizeChanged(sizeInfo);
    }

    private void UpdateImageDimensions(double width, double height)
    {
        // Rounds up so the requested image covers the whole area; for example 100.2 units at a
        // scale of 1.5 asks for 151 pixels.
        var desiredWidth = Math.Ceiling(width * this.viewModel.ScaleFactorX);

        var desiredHeight = Math.Ceiling(height * this.viewModel.ScaleFactorY);

        this.viewModel.Size = new Velbebex.Common.Types.Drawing.Size((int)desiredWidth, (int)desiredHeight);
    }

    private void OnDrawingAreaLoaded(object sender, RoutedEventArgs e)
    {
        this.UpdateImageDimensions(this.ActualWidth, this.ActualHeight);
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        // Forces a fresh bitmap, and a new Source, once the view is loaded again.
        this.bitmap = null;
    }
}
