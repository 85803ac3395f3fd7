/*
 * Shows the view model's thumbnail image in a reusable WriteableBitmap and reports the thumbnail's
 * size in device pixels back to the view model. On load it draws the current image and subscribes
 * DrawImage to later image changes. On unload it drops that subscription. Layout and DPI changes
 * recompute the pixel size, which is sent to the view model only when it actually changes. A touch
 * runs the thumbnail button's command.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Velbebex.Common.Extensions.Disposables;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.MVVM;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.WaveformNavigator;
using Velbebex.Wpf.ViewHelper;
using GarraRio.Wpf.Controls;
using GarraRio.Wpf.Controls.Buttons;

namespace GarraRio.Wpf.WaveformNavigator
{
    [SuppressMessage("ReSharper", "once PartialTypeWithSinglePart")]
    internal sealed partial class WaveformNavigatorThumbnailView
    {
        #region Fields

        /// <summary>
        /// Last pixel size pushed to the view model, compared in CalcViewModelSize so that
        /// unchanged sizes are not sent again.
        /// </summary>
        private double pixelWidth;
        private double pixelHeight;
        private double thumbnailHeight;
        private double thumbnailWidth;
        /// <summary>
        /// Subscription to image changes, disposed on unload and before it is replaced on a
        /// repeated load.
        /// </summary>
        private System.IDisposable scaleDisposable;
        /// <summary>
        /// Reused across draws and recreated only when the image dimensions change.
        /// </summary>
        private WriteableBitmap writeableBitmap;

        private readonly WaveformNavigatorThumbnailViewModel viewModel;

        #endregion

        #region Constructors and Destructors

        public WaveformNavigatorThumbnailView(WaveformNavigatorThumbnailViewModel viewModel)
        {
            this.viewModel = viewModel;
            DataContext = viewModel;
            InitializeComponent();
        }

        #endregion

        #region Methods

        private void BindingsOnLoaded(Object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once, so any earlier subscription is dropped first to
            // avoid drawing twice per change.
            scaleDisposable?.Dispose();

            if (viewModel.Image != null)
                DrawImage(viewModel.Image);

            // The returned disposable is kept so that unloading can end the subscription.
            scaleDisposable = viewModel.AttachMethodUp(() => viewModel.Image,
                                                       DrawImage);
        }


        private void OnUnloaded(Object sender, RoutedEventArgs e)
        {
            scaleDisposable?.Dispose();
            scaleDisposable = null;
        }


        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // These fields must be set before CalcViewModelSize, which reads them.
            thumbnailHeight = ThumbnailButton.ActualHeight - 4;
            thumbnailWidth = ThumbnailButton.ActualWidth - 4;
            CalcViewModelSize();
        }


        protected override void OnDpiChanged(DpiScale oldDpiScaleInfo, DpiScale newDpiScaleInfo)
        {
            base.OnDpiChanged(oldDpiScaleInfo, newDpiScaleInfo);
            CalcViewModelSize();
        }


        private void CalcViewModelSize()
        {
            // M11 and M22 are the DIP-to-device scale factors. They fall back to 1 when the view
            // is not connected to a presentation source.
            var XDpi = PresentationSource.FromVisual(this)?.CompositionTarget?.TransformToDevice.M11 ?? 1;
            var YDpi = PresentationSource.FromVisual(this)?.CompositionTarget?.TransformToDevice.M22 ?? 1;

            // For example, a width of 200 at a scale of 1.5 gives 300 device pixels.
            var newPixelWidth = thumbnailWidth * XDpi;
            var newPixelHeight = thumbnailHeight * YDpi;

            // A tolerance is used instead of exact equality so that floating-point noise does not
            // cause redundant Size updates.
            if (Math.Abs(newPixelWidth - pixelWidth) < 0.001 &&
                Math.Abs(newPixelHeight - pixelHeight) < 0.001)
                return;

            pixelHeight = newPixelHeight;
            pixelWidth = newPixelWidth;

            // Fractions are dropped, so 300.7 becomes 300.
            viewModel.Size = new Velbebex.Common.Types.Drawing.Size((int)Math.Floor(pixelWidth), (int)Math.Floor(pixelHeight));
        }


        private void DrawImage(IImage image)
        {
            if (image == null)
                return;
            // Allocation is skipped when the size matches, so repeated frames reuse one bitmap.
            if (writeableBitmap == null || image.Width != writeableBitmap.PixelWidth ||
                image.Height != writeableBitmap.PixelHeight)
            {
                // At 96 DPI, one bitmap pixel maps to one DIP.
                writeableBitmap = new WriteableBitmap(image.Width,
                                                      image.Height,
                                                      96,
                                                      96,
                                                      PixelFormats.Bgra32,
                                                      null);

                Image.Source = writeableBitmap;
            }

            // If the lock cannot be taken within 1 ms, this frame is skipped rather than blocking
            // the UI thread.
            if (!writeableBitmap.TryLock(new Duration(TimeSpan.FromMilliseconds(1))))
                return;

            var writeRect = new Int32Rect(0, 0, writeableBitmap.PixelWidth, writeableBitmap.PixelHeight);

            // Bgra32 uses 4 bytes per pixel, so the stride is width × 4 (for example, 1200 for a
            // 300-pixel row). The pixel data is expected to cover width × height × 4 bytes.
            writeableBitmap.WritePixels(writeRect,
                                        image.GetPixelData(),
                                        image.Width * 4,
                                        0,
                                        0);
            writeableBitmap.Unlock();
        }


        private void TouchWaveformNavigatorCursor(Object sender, TouchEventArgs e)
        {
            // A touch triggers the same command as clicking the button, with no parameter.
            ThumbnailButton.Command.Execute(null);
        }

        #endregion
    }
}
