/*
 * Code-behind that sizes a scroll viewer of maths channels so the manage grid sits just below it
 * inside the canvas. Size changes on the canvas or the manage grid, and extent changes in the
 * scroll viewer, all run UpdateHeight. That method rewrites the scroll viewer height and the
 * grid's top margin, which is why scroll events are filtered. On load and on each data context
 * change, the view scrolls so that the selected lozenge is in view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ConverterSupport;
using GarraRio.Wpf.Helpers.Definitions;
using GarraRio.Wpf.Controls;
using Velbebex.Services.Helpers;

namespace GarraRio.Wpf.MathsChannels
{
  /// <summary>
  /// Interaction logic for MathChannelCollectionsView.xaml
  /// </summary>
  internal sealed partial class MathChannelCollectionsView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
  {
    public MathChannelCollectionsView()
    {
      InitializeComponent();
      DataContextChanged += DataContextPropertyChanged;
    }

    private void MathsCollection_OnScrollChanged(Object sender, ScrollChangedEventArgs e)
    {
      // only fire when extent height changes otherwise you'll start a loop
      // with UpdateHeight as it affects the MathsViewPortCollectionItems ScrollBar
      if (Math.Abs(e.ExtentHeightChange) > 0)
      {
        UpdateHeight();
      }
    }

    private void Canvas_OnSizeChanged(Object sender, SizeChangedEventArgs e)
    {
      UpdateHeight();
    }

    /// <summary>
    /// Example: canvas 300, grid 40, bottom margin 5, extent 400 gives min(400, 300-40-10) + 21 =
    /// 271, which becomes both the viewer height and the grid's top margin.
    /// </summary>
    private void UpdateHeight()
    {
      Thickness thicknessMargin = ManageGrid.Margin;

      Double manageButtonSizes;

      // The extra 21 applies only when either items control has channels; otherwise nothing is
      // added.
      if (LibraryChannelsItemsControl.Items.Count > 0 || LoadedChannelsItemsControl.Items.Count > 0)
      {
        manageButtonSizes = 21;
      }
      else
      {
        manageButtonSizes = 0;
      }

      Double manageGridHeight = ManageGrid.ActualHeight;
      // The bottom margin is subtracted twice to leave space both above and below the grid.
      Double mathsItemControlHeight = Canvas.ActualHeight - manageGridHeight - (thicknessMargin.Bottom * 2);

      // Content shorter than the available space shrinks the viewer to fit it, so the grid moves
      // up.
      Double scrollViewerHeight = Math.Min(MathsCollectionScrollViewer.ExtentHeight, mathsItemControlHeight) + manageButtonSizes;

      MathsCollectionScrollViewer.Height = scrollViewerHeight;
      // The top margin equals the viewer height, which places the grid directly below the viewer
      // on the canvas.
      ManageGrid.Margin = new Thickness(thicknessMargin.Left, scrollViewerHeight, thicknessMargin.Right, thicknessMargin.Bottom);

      Canvas.InvalidateVisual();
    }

    private void ScrollToSelectedItem()
    {
      ScrollViewer scrollViewer = VisualTreeSearch.FindDescendantOfType<ScrollViewer>(this);
      List<BasicLozenge> lozenges = VisualTreeSearch.ListDescendantsOfType<BasicLozenge>(this);

      // Only the first selected lozenge found in the visual tree is used.
      BasicLozenge matchingLozenge = lozenges.FirstOrDefault(c => c.IsSelected);
      if (matchingLozenge != null)
      {
        int index = lozenges.IndexOf(matchingLozenge);

        // The offset treats every lozenge as having the selected one's height plus a large margin,
        // so it is an estimate when heights differ.
        Double lozengeHeight = (matchingLozenge?.ActualHeight ?? 0) + new Margins().LargeMargin;
        Double offset = lozengeHeight * index;
        Double offsetEnd = offset + lozengeHeight;

        Double viewportHeight = scrollViewer.ActualHeight;

        // The helper is given the item's top and bottom offsets, the viewport height and the
        // scrollable range, and it returns the vertical offset to scroll to.
        Double scrollValue = CommonUiHelper.GetYOffsetScrollValueOfButton(offset, offsetEnd, viewportHeight, scrollViewer.ScrollableHeight);

        if (scrollViewer != null)
        {
          scrollViewer.ScrollToVerticalOffset(scrollValue);
        }
      }
    }

    private void MathChannelCollectionView_OnLoaded(Object sender, RoutedEventArgs e)
    {
      ScrollToSelectedItem();
    }

    /// <summary>
    /// The popup's result decides whether the click is marked handled, which stops it from routing
    /// further.
    /// </summary>
    private void ScaleGrid_PreviewMouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
    {
      e.Handled = ScaleCalculator.ShowPopup();
    }

    private void OffsetGrid_PreviewMouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
    {
      e.Handled = OffsetCalculator.ShowPopup();
    }

    private void ManageGrid_SizeChanged(Object sender, SizeChangedEventArgs e)
    {
      UpdateHeight();
    }

    private void DataContextPropertyChanged(Object sender, DependencyPropertyChangedEventArgs e)
    {
      ScrollToSelectedItem();
    }
  }
}
