/*
 * Shows the view model's zoom-overview image in pixelBitmap and sends the control's size, in
 * device pixels, back to it. Once the data context is an AwgZoomOverviewGraphViewModel,
 * HandleImage is attached to its Image, and each image is copied into a new bitmap and then
 * disposed.
 */
#pragma warning disable CA1307

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Awg.ZoomOverview;

namespace GarraRio.Wpf.Awg.ZoomOverview
{
    internal sealed partial class AwgZoomOverviewGraphView : UserControl
    {
        /// <summary>
        /// Set from the data context; while it is null, OnSizeChanged stores no size.
        /// </summary>
        private AwgZoomOverviewGraphViewModel? _vm;

        public AwgZoomOverviewGraphView()
        {
            InitializeComponent();
        }

        private void OnDataContextChanged(object s, DependencyPropertyChangedEventArgs e)
        {
            _vm = e.NewValue as AwgZoomOverviewGraphViewModel;

            if (_vm is null)
            {
                return;
            }

            // The value AttachMethodUp returns is passed to ShouldDispose on the same view model.
            _vm.ShouldDispose(_vm.AttachMethodUp(() => _vm.Image, HandleImage));
        }

        private void HandleImage(IImage? image)
        {
            if (image is null)
            {
                pixelBitmap.Source = null;
                return;
            }

            var writableBitmap = new WriteableBitmap(image.Width, image.Height, 96.0, 96.0, PixelFormats.Bgra32, null);

            var rect = new Int32Rect(0, 0, writableBitmap.PixelWidth, writableBitmap.PixelHeight);
            // Stride is four bytes per Bgra32 pixel, so a 200-pixel-wide image gives 800-byte
            // rows.
            writableBitmap.WritePixels(rect, image.GetPixelData(), image.Width * 4, 0, 0);

            pixelBitmap.Source = writableBitmap;

            // Disposed only after its pixels are copied.
            image.Dispose();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var size = e.NewSize;
            var h = size.Height;
            var w = size.Width;

            var source = PresentationSource.FromVisual(pixelBitmap);

            // Without a presentation source, both scale factors fall back to 1.0.
            var dpiFactorWidth = source?.CompositionTarget?.TransformToDevice.M11 ?? 1.0;
            var dpiFactorHeight = source?.CompositionTarget?.TransformToDevice.M22 ?? 1.0;

            // Ceiling rounds partial pixels up, e.g. 150.5 × 1.25 = 188.125 gives 189.
            var width = (int)Math.Ceiling(w * dpiFactorWidth);
            var height = (int)Math.Ceiling(h * dpiFactorHeight);

            if (_vm is null)
            {
                return;
            }

            _vm.Size = new Velbebex.Common.Types.Drawing.Size(width, height);
        }
    }
}
