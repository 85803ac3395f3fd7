/*
 * Keeps the selected probe buttons visible inside the enclosing ScrollViewer, and passes list
 * wheel scrolling on to the list's parent. When the probes list loads, the outer viewer is
 * scrolled to its top, and then a check runs on the visible selected buttons. If they lie outside
 * the viewport, CommonUiHelper supplies a new vertical offset. When the DataContext becomes a
 * ChannelProbeOptionViewModel, the view hooks its Probe property so that a change repeats the
 * check after a short delay.
 */
using System;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Velbebex.ViewModels.ChannelOptions.Probes;
using ConverterSupport;
using GarraRio.Wpf.Controls;
using GarraRio.Wpf.Controls.Buttons;
using Velbebex.Services.Helpers;
using System.Threading.Tasks;
using NorleFen.DalDefinitions.Probes;
using Velbebex.MVVM.Base;
using System.Reactive.Linq;

namespace GarraRio.Wpf.ChannelOptions.Probes
{
	/// <summary>
	/// Interaction logic for ChannelProbeOptionView.xaml
	/// </summary>
    internal sealed partial class ChannelProbeOptionView : UserControl
    {
        public ChannelProbeOptionView()
        {
            InitializeComponent();
            // Subscribing in the constructor covers every later DataContext assignment, and the
            // handler ignores any value that is not a ChannelProbeOptionViewModel.
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// The outer viewer is first reset to its top, and the selected-probe check may then scroll
        /// it down again to the selection.
        /// </summary>
        private void OnProbesListLoaded(object sender, RoutedEventArgs e)
        {
            BringProbesToView();
            ScrollToSelectedProbe();
        }

        private void BringProbesToView()
        {
            var mainScrollViewer = VisualTreeSearch.FindAncestor<ScrollViewer>(this);
            if (mainScrollViewer == null)
            {
                return;
            }

            mainScrollViewer.ScrollToTop();
        }

        private void ScrollToSelectedProbe()
        {
            // The margin is the point inside each button that gets transformed, and it is also the
            // fallback bottom extent.
            const double margin = 3;

            double scrollViewerVerticalMinOffset;
            double scrollViewerVerticalMaxOffset;
            
            double selectedProbeVerticalMinOffset;
            double selectedProbeVerticalMaxOffset;
            
            double treeViewVerticalSize;
            double offsetY;
            
            var scrollViewer = VisualTreeSearch.FindAncestor<ScrollViewer>(this);
            if (scrollViewer == null)
            {
                return;
            }

            // Only visible buttons count, and the first and last selected ones bound the span to
            // show, so a selection of several buttons is kept in view as a block.
            var selectedChannelButtons = VisualTreeSearch.ListDescendantsOfType<SelectedButton>(this);
            var visibleSelectedChannelButtons = selectedChannelButtons.Where(e => e.IsVisible).ToArray();
            var selectedChannelButton = visibleSelectedChannelButtons.FirstOrDefault(c => c.IsSelected);
            var lastSelectedChannelButton = visibleSelectedChannelButtons.LastOrDefault(c => c.IsSelected);
            
            // This gives viewport coordinates, and adding VerticalOffset below turns them into
            // content coordinates: if (3,3) maps to Y 43 while the offset is 200, the span starts
            // at 243.
            Point? locationTop = selectedChannelButton?.TransformToAncestor(scrollViewer).Transform(new Point(margin, margin));
            Point? locationBottom = lastSelectedChannelButton?.TransformToAncestor(scrollViewer).Transform(new Point(margin, margin));

            if (locationTop == null || locationBottom == null)
            {
                return;
            }

            scrollViewerVerticalMinOffset = scrollViewer!.VerticalOffset;
            // The viewport covers content range [offset, offset + height], for example 200 to 500
            // for a viewer 300 high.
            scrollViewerVerticalMaxOffset = scrollViewerVerticalMinOffset + scrollViewer.ActualHeight;
            
            selectedProbeVerticalMinOffset = locationTop!.Value.Y + scrollViewer.VerticalOffset;
            // The bottom of the span is the last selected button's top in content coordinates plus
            // its height.
            selectedProbeVerticalMaxOffset = locationBottom!.Value.Y + scrollViewer.VerticalOffset + (lastSelectedChannelButton != null ? lastSelectedChannelButton.ActualHeight : margin); //:( last selected channel might be null

            //if visible - do not scroll.
            Boolean isVisible = !(selectedProbeVerticalMinOffset < scrollViewerVerticalMinOffset ||
                                 (selectedProbeVerticalMaxOffset > scrollViewerVerticalMaxOffset));
            // A span of 243 to 283 inside 200 to 500 leaves the viewer alone, while 480 to 520
            // passes 500 and scrolls.
            if (isVisible)
            {
                return;
            }

            treeViewVerticalSize = scrollViewer.ActualHeight;
            // This passes the view's own height, together with the span and the viewport height,
            // to the helper, whose result is used as the absolute offset.
            offsetY = ActualHeight;
            
            double widthRatioController = CommonUiHelper.GetYOffsetScrollValueBetweenWidgets(selectedProbeVerticalMinOffset, 
                selectedProbeVerticalMaxOffset,
                treeViewVerticalSize,
                offsetY);
            
            if (scrollViewer != null)
            {
                scrollViewer!.ScrollToVerticalOffset(widthRatioController);
            }
        }
   
        private void ProbesList_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Only events from a ListView that have not already been handled are redirected.
            if (!(sender is ListView) || e.Handled)
            {
                return;
            }

            if (e.OriginalSource is DependencyObject original)
            {
                // A wheel over an UpDownImage stays with that control.
                if (original is UpDownImage)
                {
                    return;
                }

                var current = original as DependencyObject;
                // Walks the logical parents, or visual parents where no logical one exists, up to
                // the list; any editor found on the way keeps the wheel event.
                while (current != null && current != sender)
                {
                    if (current is CalculatorTextBox || current is UpDownGroup)
                    {
                        return;
                    }

                    current = LogicalTreeHelper.GetParent(current)
                              ?? (current is System.Windows.Media.Visual ? System.Windows.Media.VisualTreeHelper.GetParent(current) : null);
                }
            }

            // Marking the event handled stops the list from scrolling itself, and a copy with the
            // same device, timestamp and delta is raised on the parent so outer containers scroll
            // instead.
            e.Handled = true;

            var eNew = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = MouseWheelEvent,
                Source = sender
            };

            // Without a UIElement parent the event stays handled and is not raised again.
            if (!(((Control)sender).Parent is UIElement parent))
            {
                return;
            }
            
            parent.RaiseEvent(eNew);
        }

        private void OnDataContextChanged(
            object sender,
            DependencyPropertyChangedEventArgs e)
        {
            var viewModelCandidate = e.NewValue;
            var viewModel = viewModelCandidate as ChannelProbeOptionViewModel;
            if (viewModel is null)
            {
                return;
            }
        
            viewModel.ShouldDispose(
                viewModel.AttachMethodUp(() => viewModel.Probe, probe =>
                {
                    // The scroll check runs 350 ms after a Probe change, and the continuation may
                    // run off the UI thread, so Dispatcher.Invoke moves the visual-tree work back
                    // to it.
                    Task.Delay(350).ContinueWith(skip =>
                    {
                        Dispatcher.Invoke(() =>
                        {
                            
                           ScrollToSelectedProbe();
                        });
                    });
                }));
        }
    }
}
