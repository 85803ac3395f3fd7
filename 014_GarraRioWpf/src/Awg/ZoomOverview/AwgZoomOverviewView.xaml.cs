/*
 * Pins the zoom overview floater near this view's bottom-right corner when opened, and collapses
 * every labelled table button's label whenever the view becomes narrower than a threshold.
 */
using ConverterSupport;
using GarraRio.Wpf.Controls.Buttons;
using System;
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.ZoomOverview
{
    internal sealed partial class AwgZoomOverviewView
    {
        public AwgZoomOverviewView()
        {
            InitializeComponent();
        }

        private void OnOpened(Object sender, RoutedEventArgs e)
        {
            Int32 horizontalOffset = IntLookup.bqw(9);
            Int32 verticalOffset = IntLookup.bqw(102);
            // Margins put the body's right and bottom edges the lookup offsets inside the view's
            // edges; an 800-wide view with a 200-wide body gives a left margin of 600 minus the
            // horizontal offset.
            ZoomOverviewFloater.ConstrainedMargin = new Thickness(ActualWidth - ZoomOverviewFloater.BodyContentControl.ActualWidth - horizontalOffset,
                                                                  ActualHeight - ZoomOverviewFloater.BodyContentControl.ActualHeight - verticalOffset,
                                                                  IntLookup.bqz(3), IntLookup.bqz(3));
            ZoomOverviewFloater.Body.Width = IntLookup.bqz(82);
        }

        private void OnSizeChanged(Object sender, SizeChangedEventArgs e)
        {
            Int32 minimumLabelledWidth = IntLookup.bqw(33);
            Size newSize = e.NewSize;
            // The comparison is strict, so a width exactly at the threshold keeps the labels
            // visible.
            Boolean isNarrow = newSize.Width < minimumLabelledWidth;
            foreach (HorizontalImageLabelledTableButton button in VisualTreeSearch.ListDescendantsOfType<HorizontalImageLabelledTableButton>(this))
            {
                button.LabelVisibility = isNarrow ? Visibility.Collapsed : Visibility.Visible;
            }
        }
    }
}
