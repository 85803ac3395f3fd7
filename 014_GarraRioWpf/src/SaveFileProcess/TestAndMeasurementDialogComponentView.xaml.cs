/*
 * Shows the view model's image in the GraphImage control by copying its pixels into a
 * WriteableBitmap. The bitmap is made on the first draw at that image's size and is reused after
 * that. A draw happens each time DataContext becomes a TestAndMeasurementDialogComponentViewModel,
 * and the image is handed to a background task for disposal once its pixels are copied.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Interfaces;
using Velbebex.ViewModels.SaveFileProcess;
using Velbebex.Common.Types;

namespace GarraRio.Wpf.SaveFileProcess
{
    /// <summary>
    /// Interaction logic for TestAndMeasurementDialogComponentView.xaml
    /// </summary>
    internal sealed partial class TestAndMeasurementDialogComponentView : UserControl
    {
        /// <summary>
        /// Static, so every instance of this view shares one synchronizer, resolved when the type
        /// is first used.
        /// </summary>
        private static readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(nameof(ISynchronizer));

        private WriteableBitmap? writeableBitmap;

        private TestAndMeasurementDialogComponentViewModel? viewModel;

        public TestAndMeasurementDialogComponentView()
        {
            this.InitializeComponent();

            this.DataContextChanged += OnDataContextChanged;
        }

        private void DrawImage(IImage image)
        {
            if (image is null)
            {
                return;
            }

            // The bitmap and the Image source are set on the first draw only; later draws write
            // into the same bitmap.
            if (this.writeableBitmap is null)
            {
                this.writeableBitmap = new WriteableBitmap(image.Width, image.Height, Literals.SMALLEST_NUMBER, Literals.SMALLEST_NUMBER,
                    PixelFormats.Bgra32, null);
                this.GraphImage.Source = this.writeableBitmap;
            }

            // TryLock waits at most the short timeout; if the lock is not taken the frame is
            // skipped, but the image is still disposed below.
            if (this.writeableBitmap.TryLock(new Duration(TimeSpan.FromMilliseconds(Literals.SMALLEST_TIMEOUT))))
            {
                Int32Rect updateRectangle = new Int32Rect(0, 0, this.writeableBitmap.PixelWidth, this.writeableBitmap.PixelHeight);

                // The stride is the length of one row in bytes, the image width times the bytes
                // per pixel; for Bgra32 a 640-pixel-wide image gives 2560.
                this.writeableBitmap.WritePixels(updateRectangle, image.GetPixelData(), image.Width * Literals.FOUR_BYTES_PER_PIXELS, 0, 0);

                this.writeableBitmap.Unlock();
            }

            // The returned task is discarded, so drawing does not wait for the disposal to finish.
            _ = synchronizer.InvokeInBackground(image.Dispose);
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is TestAndMeasurementDialogComponentView view)
            {
                // A DataContext of another type gives null here, which clears the model and skips
                // drawing.
                this.viewModel = view.DataContext as TestAndMeasurementDialogComponentViewModel;

                if (this.viewModel is not null)
                {
                    this.DrawImage(this.viewModel.Image);
                }
            }
        }
    }
}
