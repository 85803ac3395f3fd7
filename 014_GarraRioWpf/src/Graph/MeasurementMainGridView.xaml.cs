/*
 * Code-behind for a measurement grid that picks a lozenge size for the active view mode (compact,
 * detailed or large) and asks the view model to apply a matching size ratio. The view model
 * arrives through DataContext changes, which subscribe to the three mode flags and to the
 * AllLozenges collection. Loaded finds the LayoutRootLeft WrapPanel and runs the first
 * calculation. Each recalculation estimates how many rows the lozenges wrap into from their count,
 * per-style width and the control's actual width, then stores the chosen item height so a repeated
 * result is not sent again.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Velbebex.Measurements.Helpers;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Measurements;

namespace GarraRio.Wpf.Graph
{
  /// <summary>
  /// Interaction logic for MeasurementMainGridView.xaml
  /// </summary>
  internal sealed partial class MeasurementMainGridView
  {
    /// <summary>
    /// Set from DataContext changes and dereferenced by each recalculation.
    /// </summary>
    private MeasurementMainGridViewModel _viewModel;
    private WrapPanel _layoutRootLeft;
    /// <summary>
    /// Per-style lozenge sizes: the widths feed the wrap count and the heights feed the size ratio.
    /// </summary>
    private readonly Size _compactMeasurementLozengeSize = new Size( 100.0, 50.0 );
    private readonly Size _detailedMeasurementLozengeSize = new Size( 100.0, 35.0 );
    private readonly Size _measurementLozengeSize = new Size( 120.0, 25.0 );

    private readonly CompositeDisposable _eventSubscriptions = new CompositeDisposable();
    private double                       _focusHeight;
    /// <summary>
    /// NaN until the first recalculation, so OnSizeChanged ignores resizes before then; afterwards
    /// it holds the last chosen item height, not a control height.
    /// </summary>
    private double                       _actualHeightPrevious = double.NaN;

    public MeasurementMainGridView()
    {
      InitializeComponent();

      SizeChanged += OnSizeChanged;
      Loaded += OnLoaded;
    }

    private void OnSizeChanged( object sender, SizeChangedEventArgs e )
    {
      if ( double.IsNaN( _actualHeightPrevious ) == false )
      {
        // Control height minus the stored item height; for example 300 minus 25 gives 275.
        _focusHeight = ActualHeight - _actualHeightPrevious;
      }
    }

    private void OnLoaded( object sender, RoutedEventArgs e )
    {
      WrapPanel grid = GetChildOfName( this, "LayoutRootLeft" ) as WrapPanel;

      // Subscribes only when a view model exists and the set is empty, so a reload after
      // OnUnloaded cleared the set restores the flag handlers without duplicating them.
      if ( _viewModel != null && _eventSubscriptions.Count == 0 )
      {
        _eventSubscriptions.Add( _viewModel.AttachMethodUp( () => _viewModel.IsCompact, OnMeasurementViewStatusChanged ) );
        _eventSubscriptions.Add( _viewModel.AttachMethodUp( () => _viewModel.IsDetailed, OnMeasurementViewStatusChanged ) );
        _eventSubscriptions.Add( _viewModel.AttachMethodUp( () => _viewModel.IsLarge, OnMeasurementViewStatusChanged ) );
      }

      if ( grid != null )
      {
        _layoutRootLeft = grid;

        RecalculateLozengeSizeRatio();
      }
    }

    private void RecalculateLozengeSizeRatio()
    {
            var size = default(Size);
      // 24 stays as the item height when no mode flag is set.
      var itemHeight = 24.0;
      var wrapCount  = CountOfWrapsForLozenges();

      // In compact mode one row uses the compact size, and two rows use the detailed size with 50
      // extra height. Three or more rows, or 0 when the layout is not ready, fall back to the
      // 120x25 size.
      if ( _viewModel.IsCompact )
      {
        if ( wrapCount == 1 )
        {
          size = _compactMeasurementLozengeSize;
          itemHeight = size.Height;
        }
        else if ( wrapCount == 2 )
        {
          size = _detailedMeasurementLozengeSize;
          itemHeight = size.Height + 50.0;
        }
        else
        {
          size = _measurementLozengeSize;
          itemHeight = size.Height;
        }
      }
      else if ( _viewModel.IsDetailed )
      {
        // Fewer than two rows, including the 0 returned before layout, keep the detailed size.
        if ( wrapCount < 2 )
        {
          size = _detailedMeasurementLozengeSize;
          itemHeight = size.Height + 50.0;
        }
        else
        {
          size = _measurementLozengeSize;
          itemHeight = size.Height;
        }
      }
      else if ( _viewModel.IsLarge )
      {
        size = _measurementLozengeSize;
        itemHeight = size.Height;
      }

      // Both heights get 50 added before dividing; for example a compact single row in a 350-high
      // control gives (50+50)/(350+50) = 0.25.
      var        sizeRatio      = ( itemHeight + 50.0 ) / ( MeasurementLozengeViewControls.ActualHeight + 50.0 );

      // No request is sent when the item height matches the previous one, so repeated events with
      // the same outcome do nothing; the initial NaN never matches.
      if (!itemHeight.Equals( _actualHeightPrevious ))
      {
        var roundedValue = Math.Round(sizeRatio, 2);
        if ( roundedValue.CompareTo(6/16.0) != 0 )
        {
		      _viewModel.SizeRatioChangeRequest.Execute(sizeRatio);
        }
      }

      // Stored even when no request was sent, so the next comparison and OnSizeChanged use this
      // height.
      _actualHeightPrevious = itemHeight;
    }

    private int CountOfWrapsForLozenges()
    {
      // Returns 0 before the WrapPanel is found, while it is empty, or before the host control has
      // a width, which keeps the division below from using a zero width.
      if ( _layoutRootLeft == null || _layoutRootLeft.Children.Count <= 0 || MeasurementLozengeViewControls.ActualWidth <= 0 )
      {
        return 0;
      }

      var allCount = _viewModel.AllLozenges.Count;
      var style    = _viewModel.ValueLozengeStyle;

      double width;

      // The width follows the view model's style; an unlisted style uses 24.
      switch ( style )
      {
        case ValueLozengeStyle.Compact:
          width = _compactMeasurementLozengeSize.Width;
          break;
        case ValueLozengeStyle.Detailed :
          width = _detailedMeasurementLozengeSize.Width;
          break;
        case ValueLozengeStyle.Extended :
          width = _measurementLozengeSize.Width;
          break;
        default:
          width = 24.0;
          break;
      }

      // Total lozenge width over available width, rounded up; for example 7 compact lozenges of
      // width 100 in a 300-wide control give ceil(700/300) = 3 rows.
      return Convert.ToInt32( Math.Ceiling( allCount * width / MeasurementLozengeViewControls.ActualWidth ) );
    }

    private DependencyObject GetChildOfName( DependencyObject parent, string name )
    {
      // Depth-first search in which the parent itself is checked first; elements that are not a
      // FrameworkElement have no name to match.
      if ( parent == null || string.Equals( name, ( parent as FrameworkElement )?.Name ) )
      {
        return parent;
      }

      for ( int index = 0; index < VisualTreeHelper.GetChildrenCount( parent ); ++index )
      {
        var child = GetChildOfName( VisualTreeHelper.GetChild( parent, index ), name );

        if ( child != null )
        {
          return child;
        }
      }

      return null;
    }

    private void OnDataContextChanged( object sender, DependencyPropertyChangedEventArgs e )
    {
      var viewModel = e.NewValue as MeasurementMainGridViewModel;
      // Old subscriptions are disposed only when one view model replaces another.
      if ( _viewModel != null && viewModel != null )
      {
        _eventSubscriptions.Clear();
      }

      // A null or non-matching DataContext keeps the previous view model and its subscriptions.
      if ( viewModel == null )
      {
        return;
      }

      _viewModel = viewModel;

      _eventSubscriptions.Add( _viewModel.AttachMethodUp( () => _viewModel.IsCompact, OnMeasurementViewStatusChanged ) );
      _eventSubscriptions.Add( _viewModel.AttachMethodUp( () => _viewModel.IsDetailed, OnMeasurementViewStatusChanged ) );
      _eventSubscriptions.Add( _viewModel.AttachMethodUp( () => _viewModel.IsLarge, OnMeasurementViewStatusChanged ) );

      _viewModel.AllLozenges.CollectionChanged += OnMeasurementOrderChanged;
    }

    private void OnMeasurementViewStatusChanged( bool setting )
    {
      // A flag turning false is ignored; only the flag that becomes true drives the recalculation.
      if ( !setting )
      {
        return;
      }

      RecalculateLozengeSizeRatio();
    }

    private void OnMeasurementOrderChanged( object sender, NotifyCollectionChangedEventArgs e )
    {
      // Recalculates on every collection change, since the lozenge count sets the wrap count.
      RecalculateLozengeSizeRatio();

      // Only changes that carry NewItems, such as additions, scroll the list to the bottom. The
      // cast chain requires the control's first visual child to be a Border whose Child is a
      // ScrollViewer.
      if ( e.NewItems == null )
      {
        return;
      }
      ((ScrollViewer)(( (Border)( VisualTreeHelper.GetChild( MeasurementLozengeViewControls, 0 ) ) ) ).Child).ScrollToBottom();
    }

    private void OnUnloaded( object sender, RoutedEventArgs e )
    {
      // Disposes all subscriptions; OnLoaded re-adds the flag subscriptions if the view loads
      // again.
      _eventSubscriptions?.Clear();
    }
  }
}
