/*
 * Lays out a grid of viewport panes separated by draggable dividers, keeping its child views in
 * step with a ViewportGridViewModel's Viewports, HorizontalSplitters and VerticalSplitters
 * collections. When the DataContext becomes a grid view model, divider views are created first,
 * then collection, disposal and topmost-request handlers are attached, then pane views are added.
 * Each divider carries a fractional position from 0 to 1. Each pane's bounds are looked up from
 * those positions by its grid Location and Span, mapped to pixels, and inset by half a divider
 * thickness on each side where a draggable divider borders it. Divider drag events move a ghost
 * divider, reposition the real one and resize the panes. Subscriptions tied to one view model are
 * held in a CompositeDisposable that is cleared on a DataContext change or when that view model
 * reports disposal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using ConverterSupport;
using GarraRio.Wpf.Controls;
using Velbebex.Common.Types.Collections;
using Velbebex.Common.Types.Events;
using Velbebex.Common.Types.Views;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Converters;
using Velbebex.Services.EventPublishers;
using Velbebex.Services.Helpers;
using Velbebex.ViewModels.Viewports;
using Velbebex.Services.FeatureFlagging;
using Point = System.Windows.Point;
using Size = Velbebex.Common.Types.Drawing.Size;

namespace GarraRio.Wpf.Viewports.Grid
{
    internal sealed partial class ViewportGridView
    {
        /// <summary>
        /// Multiplier for the minimum vertical extent of dividers in a utility grid, taken from
        /// feature-flag text and set to 4 when that text is not an integer.
        /// </summary>
        private readonly int scalingFactor;
        /// <summary>
        /// Resolved once for the type, so every instance marshals view-model disposal notifications
        /// onto the same main scheduler.
        /// </summary>
        private static readonly ISynchronizer CurrentThreadScheduler = VelbebexIoC.Default.Resolve<ISynchronizer>();
        /// <summary>
        /// Clear disposes the held subscriptions but leaves the composite usable, so the same
        /// instance serves each successive view model.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private readonly IEventPublisher eventPublisher = VelbebexIoC.Default.Resolve<IEventPublisher>();
        /// <summary>
        /// Supplies SplitterThickness and MinViewportSize for positioning, inset and minimum-size
        /// calculations.
        /// </summary>
        private readonly Helpers.Definitions.Dimensions dimensions = new Helpers.Definitions.Dimensions();

        private ViewportGridViewModel viewModel;

        public ViewportGridView()
        {
            // TryParse leaves the field at 0 on failure, so the fallback below is required for the
            // multiplication in GetIndexedPosition to have an effect.
            bool foundFactor = int.TryParse(FeatureFlag.GetValue("SplitterGhostingSplitArea"), out this.scalingFactor);

            if (!foundFactor)
            {
                this.scalingFactor = 4;
            }

            this.InitializeComponent();

            // Z-index 5 keeps the ghost above panes (1), idle dividers (0) and a divider being
            // dragged (2).
            Panel.SetZIndex(this.GhostSplitter, 5);
        }

        /// <summary>
        /// Half the thickness, because a divider is centred on its position and each neighbouring
        /// pane gives up half its width.
        /// </summary>
        private double SplitterThickness => this.dimensions.SplitterThickness / 2;

        /// <summary>
        /// Truncates to whole pixels, so an actual width of 800.6 becomes 800.
        /// </summary>
        private Size CanvasSize => new Size((int)this.ActualWidth, (int)this.ActualHeight);

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // SetScaleFactor does nothing until the control has a presentation source, so it runs
            // again here once the control is in a visual tree.
            this.SetScaleFactor();
            this.UpdateViewportSizes();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Both panes and dividers scale with the canvas, because their positions are stored as
            // fractions.
            this.UpdateViewportSizes();
            this.UpdateSplitters();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Disposes the topmost-event and disposal subscriptions that belong to the previous
            // view model.
            this.disposables.Clear();

            // The previous view model's handlers are detached and its dividers and panes removed,
            // so they neither drive nor mix with the new layout.
            if (e.OldValue is ViewportGridViewModel oldViewModel)
            {
                oldViewModel.Viewports.CollectionChanged -= this.OnViewportsChanged;

                oldViewModel.VerticalSplitters.CollectionChanged -= this.OnSplittersChanged;
                oldViewModel.HorizontalSplitters.CollectionChanged -= this.OnSplittersChanged;

                this.RemoveSplitters(this.GetSplitters().Select(x => x.DataContext).ToArray());
                this.RemoveViewports(this.Children.OfType<ViewportView>().Select(x => x.DataContext).ToArray());
            }

            if (null != sender)
            {
                var viewModel = e.NewValue as ViewportGridViewModel;

                if (null != viewModel)
                {
                    this.viewModel = viewModel;

                    // Dividers are added before panes so that sizing finds divider children to
                    // read positions from.
                    this.CreateSplitters();
                    this.HookEvents();

                    this.UpdateViewportSizes();
                    this.AddViewports(this.viewModel.Viewports.ToArray());
                    return;
                }
            }

            // Reached when the new DataContext is not a grid view model; every child is then
            // removed.
            while (this.Children.Count > 0)
            {
                this.Children.RemoveAt(0);
            }
        }

        /// <summary>
        /// Collection handlers are attached directly and must be detached by hand, while the
        /// event-publisher and disposal subscriptions go into disposables.
        /// </summary>
        private void HookEvents()
        {
            this.viewModel.Viewports.CollectionChanged += this.OnViewportsChanged;

            this.viewModel.HorizontalSplitters.CollectionChanged += this.OnSplittersChanged;

            this.disposables.Add(this.eventPublisher.GetEvent<MakeViewTopmostEvent>().Subscribe(this.OnMakeViewTopmost));

            this.viewModel.VerticalSplitters.CollectionChanged += this.OnSplittersChanged;

            this.disposables.Add(this.ObserveViewModelDisposing());
        }

        private IDisposable ObserveViewModelDisposing()
        {
            // ObserveOn moves the disposal callback onto the main scheduler, where child
            // collections and handlers can be changed.
            return this.viewModel.WhenDisposing
                .ObserveOn(CurrentThreadScheduler.MainScheduler)
                .Subscribe(this.OnViewModelDisposing);
        }

        /// <summary>
        /// Detaches the same handlers that OnDataContextChanged removes; clearing disposables also
        /// ends the subscription that called this method.
        /// </summary>
        private void OnViewModelDisposing(IDisposable sender)
        {
            this.viewModel.Viewports.CollectionChanged -= this.OnViewportsChanged;

            this.viewModel.VerticalSplitters.CollectionChanged -= this.OnSplittersChanged;
            this.viewModel.HorizontalSplitters.CollectionChanged -= this.OnSplittersChanged;

            this.disposables.Clear();
        }

        /// <summary>
        /// Returns the fraction where a pane starts: index 0 is the leading edge (0), otherwise the
        /// position of divider index-1, or 1 when there are too few dividers. With map [0.3, 0.7],
        /// index 1 gives 0.3, index 2 gives 0.7 and index 3 gives 1.
        /// </summary>
        public static double GetSplitterSize(int arrayIndex, double[] map)
        {
            if (arrayIndex == 0)
            {
                return 0;
            }

            int lookup = arrayIndex - 1;

            if (lookup <= map.Length - 1)
            {
                return map[lookup];
            }

            return 1;
        }

        /// <summary>
        /// Returns the fraction where a pane spanning dataIndex cells from arrayIndex ends, which
        /// is the divider at arrayIndex + dataIndex - 1. With map [0.3, 0.7], (0, 1) gives 0.3, (1,
        /// 1) gives 0.7 and (1, 2) runs past the end and gives 1, as does any span below 1.
        /// </summary>
        public static double GetSplitterSizeAt(int arrayIndex, int dataIndex, double[] map)
        {
            if (dataIndex < 1)
            {
                return 1;
            }

            int lookup = arrayIndex + (dataIndex - 1);

            if (lookup <= map.Length - 1)
            {
                return map[lookup];
            }
            return 1;
        }

        private void CreateSplitters()
        {
            if (null == this.viewModel)
            {
                return;
            }

            // Horizontal dividers are added before vertical ones, and SetViewportSize reads
            // positions in child order.
            this.AddSplitters(this.viewModel.HorizontalSplitters.ToArray());
            this.AddSplitters(this.viewModel.VerticalSplitters.ToArray());
        }

        private IEnumerable<ViewportGridSplitterView> GetSplitters()
        {
            // Returns an array snapshot, so callers can add or remove children while they iterate.
            return this.Children.OfType<ViewportGridSplitterView>().ToArray();
        }

        private void OnSplittersChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Replace and Move actions change no child views and only lead to the resize below.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    this.AddSplitters(e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Remove:
                // For a Reset, OldItems is null, so every divider whose view model has left both
                // collections is removed.
                case NotifyCollectionChangedAction.Reset:
                    this.RemoveSplitters(e.OldItems ?? this.GetSplitters().Select(x => x.DataContext)
                        .Except(this.viewModel.HorizontalSplitters.Concat(this.viewModel.VerticalSplitters)).ToArray());
                    break;
            }

            this.UpdateViewportSizes();
        }

        /// <summary>
        /// Walks a snapshot backwards and removes each divider view whose view model is in items;
        /// it also detaches the drag handler so the removed view stops driving layout. Null or
        /// empty input does nothing.
        /// </summary>
        private void RemoveSplitters(IEnumerable items)
        {
            var vms = items?.OfType<ViewportGridSplitterViewModel>().ToArray();
            var splitterViews = this.Children.OfType<ViewportGridSplitterView>().ToArray();

            if (null != vms && vms.Length > 0 && splitterViews.Length > 0)
            {
                for (int i = splitterViews.Length - 1; i >= 0; i--)
                {
                    var splitterView = splitterViews[i];
                    var viewModel = splitterView.DataContext as ViewportGridSplitterViewModel;

                    if (null != viewModel && vms.Contains(viewModel))
                    {
                        this.Children.Remove(splitterView);
                        splitterView.SplitterMoved -= this.OnSplitterMoved;
                    }
                }
            }
        }

        /// <summary>
        /// Wraps each new divider view model in a view, appends it to the children and listens to
        /// its drags, then repositions every divider.
        /// </summary>
        private void AddSplitters(IEnumerable items)
        {
            var vms = items?.OfType<ViewportGridSplitterViewModel>().ToArray();

            if (null == vms || vms.Length < 1)
            {
                return;
            }

            foreach (var viewModel in vms)
            {
                var splitterView
                    = new ViewportGridSplitterView()
                    {
                        DataContext = viewModel
                    };

                this.Children.Add(splitterView);

                splitterView.SplitterMoved += this.OnSplitterMoved;
            }

            this.UpdateSplitters();
        }

        /// <summary>
        /// For each divider, sets the minimum upper and lower limits, stretches it across the
        /// canvas and places it at its fractional position.
        /// </summary>
        private void UpdateSplitters()
        {
            var ViewportLocation = new Point();
            int hDragIndex = 1;
            int vDragIndex = 2;

            foreach (var splitter in this.GetSplitters())
            {
                ViewportLocation = this.GetSplitterLocation(splitter);

                // The constants 1 and 2 are compared with the divider's Index in
                // GetIndexedPosition, so in a utility grid divider 1 gets a scaled upper limit and
                // divider 2 a scaled lower limit.
                splitter.MinUpperRatio = this.GetIndexedPosition(splitter, hDragIndex);
                splitter.UpdateLength(this.CanvasSize);
                splitter.MinLowerRatio = this.GetIndexedPosition(splitter, vDragIndex);

                this.PositionElement(splitter, ViewportLocation);
            }
        }

        /// <summary>
        /// DragStarted raises the divider and shows the ghost. DragCompleted lowers it, hides the
        /// ghost, resizes the panes and re-places the divider. Moved resizes and re-places live.
        /// Any other state only moves the ghost.
        /// </summary>
        private void OnSplitterMoved(object sender, SplitterDragEventArgs e)
        {
            var splitter = e.SplitterView;

            switch (e.HandleState)
            {
                case SplitterHandleState.DragStarted:
                    Panel.SetZIndex(splitter, 2);

                    // show a dummy splitter that follows the cursor
                    this.UpdateGhostSplitter(splitter);
                    break;
                case SplitterHandleState.DragCompleted:
                    Panel.SetZIndex(splitter, 0);
                    this.GhostSplitter.Visibility = Visibility.Hidden;

                    this.UpdateViewportSizes();
                    this.PositionElement(splitter, this.GetSplitterLocation(splitter));
                    break;
                case SplitterHandleState.Moved:
                    this.UpdateViewportSizes();
                    this.PositionElement(splitter, this.GetSplitterLocation(splitter));
                    break;
                default:
                    // Only the ghost is re-placed, at the location derived from the divider's
                    // current SplitterPosition; panes keep their sizes.
                    this.PositionElement(this.GhostSplitter, this.GetSplitterLocation(splitter));
                    break;
            }
        }

        private void OnMakeViewTopmost(MakeViewTopmostEvent sender)
        {
            // Compares by reference with this view's own view model, so only the grid that was
            // asked for brings its window forward.
            if (this.viewModel == sender.ViewToBeMadeTopmost)
            {
                // get the parent window
                var window = VisualTreeSearch.FindAncestor<Window>(this);

                // restore the window if minimized
                if (window.WindowState == WindowState.Minimized)
                {
                    window.WindowState = WindowState.Normal;
                }

                window.Activate();
            }
        }

        /// <summary>
        /// The ghost copies the divider's orientation and spans the canvas across it: a horizontal
        /// divider sits at an X offset, so its ghost is as long as the canvas height.
        /// </summary>
        private void UpdateGhostSplitter(ViewportGridSplitterView splitter)
        {
            var size = this.CanvasSize;
            var location = this.GetSplitterLocation(splitter);

            this.GhostSplitter.IsHorizontal = splitter.IsHorizontal;

            this.GhostSplitter.Length = splitter.IsHorizontal ? size.Height : size.Width;
            this.PositionElement(this.GhostSplitter, location);
            this.GhostSplitter.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Maps the fractional position onto the canvas width for horizontal dividers and onto the
        /// height for vertical ones, then moves back by half the thickness to centre the divider. A
        /// mapped offset of 200 with a thickness of 6 puts the left edge at 197.
        /// </summary>
        private Point GetSplitterLocation(ViewportGridSplitterView splitter)
        {
            bool isHorizontal = splitter.IsHorizontal;
            var size = this.CanvasSize;
            var length = isHorizontal ? size.Width : size.Height;
            var carvedLength = ViewportSizeConverter.Map(1.0, length, splitter.SplitterPosition);

            double x = isHorizontal ? carvedLength : 0;
            double y = isHorizontal ? 0 : carvedLength;

            if (isHorizontal)
            {
                x -= this.SplitterThickness;
            }
            else
            {
                y -= this.SplitterThickness;
            }

            return new Point(x, y);
        }

        private void PositionElement(UIElement element, Point location)
        {
            Canvas.SetLeft(element, location.X);
            Canvas.SetTop(element, location.Y);
        }

        private void OnViewportsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // Mirrors OnSplittersChanged, but for pane views.
                case NotifyCollectionChangedAction.Add:
                    this.AddViewports(e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Remove:
                // For a Reset, OldItems is null, so every pane whose view model has left the
                // collection is removed.
                case NotifyCollectionChangedAction.Reset:
                    this.RemoveViewports(e.OldItems ?? this.Children.OfType<ViewportView>().Select(x => x.DataContext)
                        .Except(this.viewModel.Viewports).ToArray());
                    break;
            }
            this.UpdateViewportSizes();
        }

        /// <summary>
        /// Creates one view per pane view model at Z-index 1, above idle dividers, then pushes the
        /// current DPI scale to the view model.
        /// </summary>
        private void AddViewports(IEnumerable items)
        {
            if (null == items)
            {
                return;
            }

            var viewModels = items.OfType<ViewportViewModel>().ToArray();

            if (null == viewModels || viewModels.Length < 1)
            {
                return;
            }

            var views = 
                viewModels.Select(x => new ViewportView()
                {
                    DataContext = x
                }).ToArray();

            for (int i = 0; i < views.Length; ++i)
            {
                var view = views[i];

                this.Children.Add(view);
                Panel.SetZIndex(view, 1);
            }

            this.SetScaleFactor();
        }

        /// <summary>
        /// Returns without changes when CanvasSize reports IsEmpty or when there are no panes.
        /// </summary>
        private void UpdateViewportSizes()
        {
            var views = this.Children.OfType<ViewportView>().ToArray();

            if (this.CanvasSize.IsEmpty || views.Length < 1)
            {
                return;
            }

            foreach (var view in views)
            {
                this.SetViewportSize(view);
            }
        }

        private void SetViewportSize(ViewportView viewport)
        {
            // calculate the dimensions in mathematical terms (i.e. 0 -> 1)
            // and then map to screen coords
            var splitters = this.Children.OfType<ViewportGridSplitterView>().ToArray();

            // positions of the splitters along the X axis
            var horizontalPositions = splitters
                .Where(x => x.IsHorizontal)
                .Select(x => x.SplitterPosition)
                .ToArray();

            // positions of the splitters along the Y axis
            var verticalPositions = splitters
                .Where(x => !x.IsHorizontal)
                .Select(x => x.SplitterPosition)
                .ToArray();

            // Location is the pane's starting column and row among the dividers, and Span is how
            // many cells it covers.
            var location = viewport.Location;
            var span = viewport.Span;

            // Clamped to 0..1. With horizontal positions [0.3, 0.7], no vertical dividers,
            // Location (1, 0) and Span (1, 1), the pane covers 0.3 to 0.7 of the width and 0 to 1
            // of the height.
            double left = Math.Max(GetSplitterSize(location.X, horizontalPositions), 0);
            double right = Math.Min(GetSplitterSizeAt(location.X, span.Width, horizontalPositions), 1);
            double top = Math.Max(GetSplitterSize(location.Y, verticalPositions), 0);
            double bottom = Math.Min(GetSplitterSizeAt(location.Y, span.Height, verticalPositions), 1);

            double screenLeft = ViewportSizeConverter.Map(1.0, this.CanvasSize.Width, left);
            double screenTop = ViewportSizeConverter.Map(1.0, this.CanvasSize.Height, top);
            double screenWidth = ViewportSizeConverter.Map(1.0, this.CanvasSize.Width, right - left);
            double screenHeight = ViewportSizeConverter.Map(1.0, this.CanvasSize.Height, bottom - top);

            // The row and column of every pane, which ViewportSplitterHelper uses together with
            // the Index values of draggable dividers to decide which sides of this pane border a
            // draggable divider.
            var sizeLocationsRy
                = this.Children.OfType<ViewportView>()
                .Select(x => x.Location.Y)
                .ToArray();

            var sizeLocationsRx
                = this.Children.OfType<ViewportView>()
                .Select(x => x.Location.X)
                .ToArray();

            var v3SplitterLocations 
                = this.viewModel.VerticalSplitters.Where(x => x.CanDrag).Select(x => x.Index).ToArray();
            var sv2SplitterLocations 
                = this.viewModel.HorizontalSplitters.Where(x => x.CanDrag).Select(x => x.Index).ToArray();

            bool hasAbove = ViewportSplitterHelper.IsSplitterAbove(location.Y, sizeLocationsRy, v3SplitterLocations);
            bool hasBelow = ViewportSplitterHelper.IsSplitterBelow(location.Y, sizeLocationsRy, v3SplitterLocations);

            bool hasLeft = ViewportSplitterHelper.IsSplitterToLeft(location.X, sizeLocationsRx, sv2SplitterLocations);
            bool hasRight = ViewportSplitterHelper.IsSplitterToRight(location.X, sizeLocationsRx, sv2SplitterLocations);

            // A pane bordered by a draggable divider starts half a thickness further in and loses
            // half a thickness per bordered side. With a half thickness of 3 and dividers on both
            // sides, a 320-pixel-wide pane moves right by 3 and becomes 314 wide.
            var leftOffset = hasLeft ? this.SplitterThickness : 0;
            var topOffset = hasAbove ? this.SplitterThickness : 0;

            Canvas.SetLeft(viewport, screenLeft + leftOffset);
            Canvas.SetTop(viewport, screenTop + topOffset);

            double heightOffset = 0;
            double widthOffset = 0;

            if (hasAbove)
            {
                heightOffset -= this.SplitterThickness;
            }

            if (hasBelow)
            {
                heightOffset -= this.SplitterThickness;
            }

            if (hasLeft)
            {
                widthOffset -= this.SplitterThickness;
            }

            if (hasRight)
            {
                widthOffset -= this.SplitterThickness;
            }

            // Abs keeps the size non-negative when the insets exceed the mapped size; 4 pixels
            // with both insets of 3 gives -2, which becomes 2.
            viewport.Width = Math.Abs(screenWidth + widthOffset);
            viewport.Height = Math.Abs(screenHeight + heightOffset);
        }

        /// <summary>
        /// Walks a snapshot of pane views backwards and removes those whose view model is in items;
        /// null or empty input does nothing.
        /// </summary>
        private void RemoveViewports(IEnumerable items)
        {
            var viewModels = items?.OfType<ViewportViewModel>().ToArray();
            var views = this.Children.OfType<ViewportView>().ToArray();

            if (null != viewModels && viewModels.Length > 0 && views.Length > 0)
            {
                for (int i = views.Length - 1; i >= 0; i--)
                {
                    var view = views[i];
                    var viewModel = view.DataContext as ViewportViewModel;

                    if (null != viewModel && viewModels.Contains(viewModel))
                    {
                        this.Children.Remove(view);
                    }
                }
            }
        }

        /// <summary>
        /// A vertical divider gets the minimum pane height plus a full divider thickness,
        /// multiplied by scalingFactor in a utility grid when its Index equals state. A horizontal
        /// divider gets the minimum width unscaled. A height of 50, thickness 6 and factor 4 give
        /// 224.
        /// </summary>
        private double GetIndexedPosition(ViewportGridSplitterView splitter, int state)
        {
            int hIndex = (splitter.DataContext as ViewportGridSplitterViewModel).Index;

            var minViewportSize = this.dimensions.MinViewportSize;

            double resultVert = minViewportSize.Height + this.dimensions.SplitterThickness;
            double resultHori = minViewportSize.Width;

            if (this.viewModel.IsUtilityViewportGrid && hIndex == state)
            {
                resultVert *= scalingFactor;
            }

            if (!splitter.IsHorizontal)
                return resultVert;
            else
                return resultHori;
        }

        protected override void OnDpiChanged(DpiScale oldDpi, DpiScale newDpi)
        {
            base.OnDpiChanged(oldDpi, newDpi);
            // A DPI change alters the device transform, so the view model receives the new scale.
            this.SetScaleFactor();
        }

        /// <summary>
        /// Reads the device transform's X and Y scale factors, for example 1.5 at 150% scaling,
        /// falling back to 1.0 without a composition target; nothing is sent while no view model is
        /// set.
        /// </summary>
        private void SetScaleFactor()
        {
            var presentationSource = PresentationSource.FromVisual(this);

            if (null == presentationSource)
            {
                return;
            }

            var scaleX = presentationSource.CompositionTarget?.TransformToDevice.M11 ?? 1.0;
            var scaleY = presentationSource.CompositionTarget?.TransformToDevice.M22 ?? 1.0;

            this.viewModel?.SetScaleFactor(scaleX, scaleY);
        }
    }
}
