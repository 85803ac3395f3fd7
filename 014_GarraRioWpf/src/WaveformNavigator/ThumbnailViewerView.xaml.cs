/*
 * Asks the view model to resize the waveform navigator panel so that the thumbnails fit. Whenever
 * ThumbnailSize or IsRunning changes, the data context changes or the view loads, it adds up the
 * thumbnail height, the scroll bar height, the header height and a spinner allowance. It divides
 * that sum by the view's actual height and passes the result to the view model's
 * RatioChangeRequest command.
 */
using Velbebex.ViewModels.WaveformNavigator;
using Velbebex.Common.Types.Drawing;
using Velbebex.Services.WaveformNavigator;
using Velbebex.MVVM.Extensions;
using System.Windows;
using System.Windows.Input;

namespace GarraRio.Wpf.WaveformNavigator
{
    /// <summary>
    /// Interaction logic for ThumbnailViewerView.xaml
    /// </summary>
    internal sealed partial class ThumbnailViewerView
    {
        /// <summary>
        /// The value of this property is not used in the calculation, which reads the size name
        /// from the view model; a change here only triggers a recalculation.
        /// </summary>
        public static readonly DependencyProperty ThumbnailSizeProperty =
            DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ThumbnailViewerView>(v => v.ThumbnailSize),
                typeof(Velbebex.Common.Types.WaveformNavigator.ThumbnailSize),
                typeof(ThumbnailViewerView),
                new PropertyMetadata(default(Velbebex.Common.Types.WaveformNavigator.ThumbnailSize), OnThumbnailSizeOrIsCollapsedChanged)
            );

        public static readonly DependencyProperty IsRunningProperty =
            DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ThumbnailViewerView>(v => v.IsRunning),
                typeof(bool),
                typeof(ThumbnailViewerView),
                new PropertyMetadata(false, OnThumbnailSizeOrIsCollapsedChanged)
            );

        public ThumbnailViewerView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Marking the release as handled keeps it from bubbling to ancestor elements.
        /// </summary>
        private void OnMouseLeftUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        public Velbebex.Common.Types.WaveformNavigator.ThumbnailSize ThumbnailSize
        {
            get { return (Velbebex.Common.Types.WaveformNavigator.ThumbnailSize)GetValue(ThumbnailSizeProperty); }
            set { SetValue(ThumbnailSizeProperty, value); }
        }

        public bool IsRunning
        {
            get { return (bool)GetValue(IsRunningProperty); }
            set { SetValue(IsRunningProperty, value); }
        }

        private static void OnThumbnailSizeOrIsCollapsedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not ThumbnailViewerView thumbnailViewer)
                return;

            thumbnailViewer.OnThumbnailSizeOrIsCollapsedChanged();
        }

        private void OnThumbnailSizeOrIsCollapsedChanged()
        {
            // Does nothing until a ThumbnailViewerViewModel is attached.
            if (DataContext is not ThumbnailViewerViewModel viewmodel)
                return;

            var thumbnailSize = Velbebex.Services.WaveformNavigator.ThumbnailSizeToVelbebexSizeConverter.Convert(viewmodel.ThumbnailSizeName);
            var thumbnailHeight = thumbnailSize.Height; // Note the thumbnail is always square therefore thumbnailSize always represents a square

            var thumbnailMatrixDimensions = viewmodel.ThumbnailMatrixDimensions;
            var totalBufferNumber = viewmodel.TotalBufferNumber;
            // For example, a matrix 4 wide showing 6 buffers needs two rows, so the height needed
            // is doubled.
            if (thumbnailMatrixDimensions.Width < totalBufferNumber)
            {
                // If the thumbnails can't be shown in one row
                thumbnailHeight *= 2;
            }

            // The touch surface's top margin is treated as the header height.
            var touchSurfaceMargin = NavigatorPanel.TouchSurface.Margin;
            var headerHeight = touchSurfaceMargin.Top;
            var panelScrollBarHeight = NavigatorPanel.PanelScrollBar.Height;
            var spinnerHeight = 3;

            // For example, thumbnails 100 high doubled to 200, plus a scroll bar of 20, a header
            // of 30 and a spinner of 3, give 253; in a view 506 high the ratio is 0.5.
            var ratio = (thumbnailHeight + panelScrollBarHeight + headerHeight + spinnerHeight) / ActualHeight;
            viewmodel.RatioChangeRequest.Execute(ratio);
        }

        /// <summary>
        /// Recomputes on a context change because the property callbacks return early while no
        /// suitable view model is attached.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            OnThumbnailSizeOrIsCollapsedChanged();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            OnThumbnailSizeOrIsCollapsedChanged();
        }
    }
}
