/*
 * Lays out view-model thumbnails in a horizontally scrolling grid whose row count comes from the
 * thumbnail height and whose fractional column count comes from the control width.
 * PanelScrollBar.Value is measured in columns: its whole part becomes the view model's XOffset,
 * and its fraction slides Surface left by part of a thumbnail width for smooth motion. Touch
 * drags, flicks, the mouse wheel and the page buttons all act only by setting that value, so
 * PanelScrollBar_ValueChanged is the one place where the view moves. Size, count, visibility and
 * data-context changes feed UpdateViewPortSize and then OnParameterChanged, which resizes the
 * scroll range and recentres on the selected buffer. Handlers and subscriptions stay attached
 * until the view model's WhenDisposing notification, observed on the main scheduler, removes them.
 */
using Velbebex.Common.Types.Collections;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.WaveformNavigator;
using GarraRio.Wpf.Controls.ScrollBars;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Point = System.Windows.Point;
using Size = Velbebex.Common.Types.Drawing.Size;

namespace GarraRio.Wpf.WaveformNavigator
{
    internal sealed partial class WaveformNavigatorPanel : UserControl, IComponentConnector
    {
        /// <summary>
        /// ItemsSource, TotalThumbnailNumber and ThumbnailActualSize get change callbacks in the
        /// static constructor that push the new value into the instance; DataTemplate has none.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty;
        public static readonly DependencyProperty DataTemplateProperty;
        public static readonly DependencyProperty TotalThumbnailNumberProperty;
        public static readonly DependencyProperty ThumbnailActualSizeProperty;

        /// <summary>
        /// Resolved once per instance; it supplies the main-thread scheduler for the disposal
        /// notification and runs the page-button updates.
        /// </summary>
        private readonly ISynchronizer _synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>();
        /// <summary>
        /// Holds the IsRunning and WhenDisposing subscriptions made in OnDataContextChanged;
        /// OnDisposing disposes them together.
        /// </summary>
        private readonly CompositeDisposable _treeChildrenToDispose = new ();

        private ThumbnailViewerViewModel _viewModel;
        private bool _loaded;
        /// <summary>
        /// Width is the fractional number of visible columns and Height the whole number of rows,
        /// at least 1; zero in either means no layout has been computed yet.
        /// </summary>
        private SizeF _thumbnailMatrixDimension;
        /// <summary>
        /// Whole column last written to XOffset, so fractional scrolling within the same column
        /// does not touch the view model.
        /// </summary>
        private int _currentScrollId;
        /// <summary>
        /// Touch position and args saved from the last TouchUp, replayed later by RaiseMouseUp.
        /// </summary>
        private Point _previousPosition;
        private TouchEventArgs _upEventArgs;
        /// <summary>
        /// Gate for ManipulationDelta: set on scroll bar mouse capture or a mouse-up preview on the
        /// touch surface, and cleared when a manipulation completes.
        /// </summary>
        private bool _pendingMouseDown;
        /// <summary>
        /// Set when IsRunning turns false; the next time the panel becomes visible it rescrolls to
        /// the selected buffer and clears the flag.
        /// </summary>
        private bool _changeViewPort;
        /// <summary>
        /// True once a horizontal flick has started inertia, so the completing manipulation is not
        /// replayed as a tap.
        /// </summary>
        private bool _bStartFlip;
        private bool _scrollAtRightEnd;
        private bool _scrollAtLeftEnd;

        static WaveformNavigatorPanel()
        {
            ItemsSourceProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<WaveformNavigatorPanel>(p => p.ItemsSource),
                typeof(ISynchronizedCollection<WaveformNavigatorThumbnailViewModel>),
                typeof(WaveformNavigatorPanel),
                new PropertyMetadata(OnItemsSourceChanged));

            DataTemplateProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<WaveformNavigatorPanel>(p => p.DataTemplate),
                typeof(DataTemplate),
                typeof(WaveformNavigatorPanel));

            TotalThumbnailNumberProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<WaveformNavigatorPanel>(p => p.TotalThumbnailNumber),
                typeof(int),
                typeof(WaveformNavigatorPanel),
                new PropertyMetadata(OnTotalThumbnailNumberChanged));

            ThumbnailActualSizeProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<WaveformNavigatorPanel>(p => p.ThumbnailActualSize),
                typeof(Size),
                typeof(WaveformNavigatorPanel),
                new PropertyMetadata(OnThumbnailSizeChanged));
        }

        public WaveformNavigatorPanel()
        {
            InitializeComponent();

            TouchSurface.ManipulationCompleted += OnTouchUp;
            TouchSurface.ManipulationInertiaStarting += TouchSurface_ManipulationInertiaStarting;
            TouchSurface.ManipulationDelta += TouchSurface_ManipulationDelta;
            // Scroll value changes are observed through DependencyPropertyDescriptor rather than
            // an event, and that registration must be removed explicitly, which OnDisposing does.
            DependencyPropertyDescriptor.FromProperty(ThemedScrollBarBase.ValueProperty, typeof(UserControl)).AddValueChanged(PanelScrollBar, PanelScrollBar_ValueChanged);
            TouchSurface.MouseWheel += WaveformNavigatorViewer_MouseWheel;
            TouchSurface.TouchUp += TouchSurface_TouchUp;

            PanelScrollBar.GotMouseCapture += PanelScrollBarGotMouseCapture;
            // PreviewMouseUp reuses the capture handler, so a mouse-up on the touch surface also
            // arms ManipulationDelta.
            TouchSurface.PreviewMouseUp += PanelScrollBarGotMouseCapture;
        }

        public ISynchronizedCollection<WaveformNavigatorThumbnailViewModel> ItemsSource
        {
            get => GetValue(ItemsSourceProperty) as ISynchronizedCollection<WaveformNavigatorThumbnailViewModel>;
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate DataTemplate
        {
            get => GetValue(DataTemplateProperty) as DataTemplate;
            set => SetValue(DataTemplateProperty, value);
        }

        public int TotalThumbnailNumber
        {
            get => (int)GetValue(TotalThumbnailNumberProperty);
            set
            {
                if (TotalThumbnailNumber != value)
                {
                    SetValue(TotalThumbnailNumberProperty, value);
                }

                // Runs even when the value is unchanged, because OnTotalThumbnailNumberChanged
                // calls this setter after the dependency property already holds the new value;
                // without it the scroll range would not follow bound count changes.
                OnParameterChanged();
            }
        }

        public Size ThumbnailActualSize
        {
            get => (Size)GetValue(ThumbnailActualSizeProperty);
            set
            {
                if (ThumbnailActualSize != value)
                {
                    SetValue(ThumbnailActualSizeProperty, value);
                }
                else
                {
                    return;
                }

                UpdateViewPortSize();
                OnParameterChanged();
            }
        }

        /// <summary>
        /// Creates one WaveformNavigatorThumbnailView per item that is a
        /// WaveformNavigatorThumbnailViewModel and appends it to Surface; null input and other item
        /// types are skipped, and nothing is removed, so passing the same items twice adds
        /// duplicate views.
        /// </summary>
        public void AddThumbnails(IEnumerable enumerable)
        {
            if (enumerable is null)
            {
                return;
            }

            foreach (object enumerableItem in enumerable)
            {
                WaveformNavigatorThumbnailViewModel vm = enumerableItem as WaveformNavigatorThumbnailViewModel;
                if (vm is not null)
                {
                    WaveformNavigatorThumbnailView view = new (vm);
                    Surface.Children.Add(view);
                }
            }
        }

        /// <summary>
        /// Subscribes Buffers.CollectionChanged before checking e.NewValue, and links IsRunning and
        /// WhenDisposing only when the new value is the view model; the layout step comes last
        /// because UpdateViewPortSize writes back to _viewModel.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _viewModel = DataContext as ThumbnailViewerViewModel;
            if (_viewModel is null)
            {
                return;
            }

            _viewModel.Buffers.CollectionChanged += RenderCollectionChanged;

            if (e.NewValue is not ThumbnailViewerViewModel viewModel)
            {
                return;
            }

            _treeChildrenToDispose.Add(_viewModel.AttachMethodUp(() => _viewModel.IsRunning, OnIsRunningChanged));

            _treeChildrenToDispose.Add(viewModel.WhenDisposing.ObserveOn(_synchronizer.MainScheduler).Subscribe(OnDisposing));
            UpdateViewPortSize();
            OnParameterChanged();
        }

        private void OnDisposing(IDisposable disposable)
        {
            // Unhooks every handler attached in the constructor and XAML, except Loaded.
            SizeChanged -= UserControl_SizeChanged;
            IsVisibleChanged -= OnIsVisibleChanged;
            TouchSurface.MouseWheel -= WaveformNavigatorViewer_MouseWheel;
            DataContextChanged -= OnDataContextChanged;
            TouchSurface.ManipulationCompleted -= OnTouchUp;
            TouchSurface.ManipulationInertiaStarting -= TouchSurface_ManipulationInertiaStarting;
            TouchSurface.ManipulationDelta -= TouchSurface_ManipulationDelta;

            PanelScrollBar.GotMouseCapture -= PanelScrollBarGotMouseCapture;
            TouchSurface.PreviewMouseUp -= PanelScrollBarGotMouseCapture;
            TouchSurface.TouchUp -= TouchSurface_TouchUp;
            DependencyPropertyDescriptor.FromProperty(ThemedScrollBarBase.ValueProperty, typeof(UserControl)).RemoveValueChanged(PanelScrollBar, PanelScrollBar_ValueChanged);

            if (_viewModel is not null)
            {
                _viewModel.Buffers.CollectionChanged -= RenderCollectionChanged;
            }

            _treeChildrenToDispose?.Dispose();
        }

        /// <summary>
        /// Change XOffset when PanelScrollBar value has been changed
        /// </summary>
        private void PanelScrollBar_ValueChanged(object sender, EventArgs e)
        {
            // Floor then convert: a value of 2.75 gives column 2, and with 2 rows XOffset becomes
            // 4, the column index times the row count.
            int value = Convert.ToInt32(Math.Floor(PanelScrollBar.Value));
            if (_currentScrollId != value)
            {
                if (_viewModel != null)
                {
                    _currentScrollId = value;
                    _viewModel.XOffset = _currentScrollId * (int)_thumbnailMatrixDimension.Height;
                }
            }

            // For 2.75 and thumbnails 80 wide the fraction 0.75 gives a drag of -60, so Surface
            // shifts 60 pixels left; Math.Min keeps the margin from going positive.
            int dragValue = GetDragValue(PanelScrollBar.Value);
            Surface.Margin = new Thickness(Math.Min(0, dragValue), 0, 0, 0);
            EnableTheScrollBar();
        }

        private void EnableTheScrollBar()
        {
            _scrollAtRightEnd = PanelScrollBar.Value > 0;
            _scrollAtLeftEnd = PanelScrollBar.Value < PanelScrollBar.Maximum;
        }

        private int GetDragValue(double value)
        {
            // Math.Truncate keeps the sign, so only the fractional part of the value is scaled by
            // the thumbnail width and negated.
            return -Convert.ToInt32(ThumbnailActualSize.Width * (value - Math.Truncate(value)));
        }

        private void RenderCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            //Updated scrollbar (probably none or a thumbnail has been added/removed)
            OnParameterChanged();
            // New items are turned into views here; removed items are not taken off Surface.
            AddThumbnails(e.NewItems);
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateViewPortSize();
            OnParameterChanged();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_loaded)
            {
                return;
            }

            // Scrolls to the selected buffer only on the first Loaded and relies on _viewModel
            // having been set by then.
            ScrollToThumbnail(_viewModel.SelectedBufferIndex);
            _loaded = true;
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Layout is refreshed only when the panel becomes visible while the view model is not
            // running.
            if (e.NewValue.Equals(true) && _viewModel is not null && !_viewModel.IsRunning)
            {
                UpdateViewPortSize();
                OnParameterChanged();

                if (_changeViewPort)
                {
                    _changeViewPort = false;
                    ScrollToThumbnail(_viewModel.SelectedBufferIndex);
                }
            }
        }

        private void WaveformNavigatorViewer_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // One wheel notch moves one column; a positive delta increases the value, while zero
            // or negative decreases it.
            if (e.Delta > 0)
            {
                PanelScrollBar.Value = PanelScrollBar.Value + 1;
            }
            else
            {
                PanelScrollBar.Value = PanelScrollBar.Value - 1;
            }
        }

        private void TouchSurface_ManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
            Vector initialVelocity = e.TranslationBehavior.InitialVelocity;

            // Vertical-dominant flicks are marked handled and get no inertia settings; horizontal
            // ones get a deceleration and set _bStartFlip.
            if (Math.Abs(initialVelocity.X) < Math.Abs(initialVelocity.Y))
            {
                // Ignore vertical; fixed y translation
                e.Handled = true;
            }
            else
            {
                // Increasing the number will cause problem - elastic scrolling
                e.TranslationBehavior.DesiredDeceleration = 200.0f * 96.0f / (1000.0f * 1000.0f);
                _bStartFlip = true;
            }
        }

        private void TouchSurface_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // Without a thumbnail width, which would divide by zero below, or without an armed
            // _pendingMouseDown, the manipulation is ended at once.
            if (ThumbnailActualSize.Width == 0 || !_pendingMouseDown)
            {
                e.Complete();
                return;
            }

            // Converts finger movement from pixels to columns: with thumbnails 80 wide, moving
            // right by 40 pixels lowers the value by 0.5, so the content follows the finger.
            double value = PanelScrollBar.Value - (e.DeltaManipulation.Translation.X / ThumbnailActualSize.Width);
            // Passing either end completes the manipulation, stopping inertia, but the
            // out-of-range value is still assigned below.
            if (value.CompareTo(PanelScrollBar.Maximum) > 0 || value.CompareTo(PanelScrollBar.Minimum) < 0)
            {
                e.Complete();
            }
            PanelScrollBar.Value = value;
        }

        /// <summary>
        /// Triggered when touch up leaves the touched area
        /// </summary>
        private void OnTouchUp(object sender, ManipulationCompletedEventArgs e)
        {
            // A manipulation without inertia counts as a tap and is replayed onto the child under
            // the stored touch point; both flags are then reset, so the next drag needs a new
            // capture.
            if (!_bStartFlip)
            {
                RaiseMouseUp();
            }

            _bStartFlip = false;
            _pendingMouseDown = false;
        }

        private void TouchSurface_TouchUp(object sender, TouchEventArgs e)
        {
            // Position is taken relative to Surface, the coordinates RaiseMouseUp hit-tests with.
            _previousPosition = e.TouchDevice.GetTouchPoint(Surface).Position;
            _upEventArgs = e;
        }

        private void RaiseMouseUp()
        {
            // Only the first child whose hit test succeeds receives the event.
            foreach (UIElement stretchIndicator in Surface.Children)
            {
                if (stretchIndicator.InputHitTest(_previousPosition) is not null)
                {
                    //Reinject stored event so that the Click command is routed correctly through the view
                    stretchIndicator.RaiseEvent(_upEventArgs);
                    break;
                }
            }
        }

        private void OnIsRunningChanged(bool isRunning)
        {
            // Only the switch to not running matters; rescrolling is deferred to
            // OnIsVisibleChanged through _changeViewPort.
            if (isRunning)
            {
                return;
            }

            _changeViewPort = true;
        }

        /// <summary>
        /// Move thumbnails accordingly and enable mouse events
        /// </summary>
        private void PanelScrollBarGotMouseCapture(object sender, MouseEventArgs e)
        {
            _pendingMouseDown = true;
        }

        private void ScrollToThumbnail(int index)
        {
            // Clamps the index into 0..TotalThumbnailNumber-1, finds its column by dividing by the
            // row count, then scrolls so that column sits near the middle, pinning to either end
            // near the edges.
            if (Surface.Width < 1 || ThumbnailActualSize.Width < 1 || _thumbnailMatrixDimension.Height <= 0)
            {
                return;
            }

            float rows = _thumbnailMatrixDimension.Height;
            float columns = _thumbnailMatrixDimension.Width;

            if (index >= TotalThumbnailNumber)
            {
                index = TotalThumbnailNumber - 1;
            }

            if (index < 0)
            {
                index = 0;
            }

            // Division is by a float, so the quotient keeps its fraction and the remainder check
            // adds a further 1: 20 thumbnails in 2 rows give 10 columns.
            float totalColumns = TotalThumbnailNumber / rows;
            if (TotalThumbnailNumber % rows > 0)
            {
                totalColumns += 1;
            }

            float indexColumn = index / rows;
            if (index % rows > 0)
            {
                indexColumn += 1;
            }

            // With 4.5 visible columns, index 9 gives 4.5 + 1 = 5.5, which is neither above 10 -
            // 2.25 nor below 2.25, so the value becomes 5.5 - 2.75 = 2.75; index 0 goes to 0 and
            // index 19, at 10.5, to the maximum.
            if (indexColumn > totalColumns - columns / 2)
            {
                PanelScrollBar.Value = PanelScrollBar.Maximum;
                return;
            }

            if (indexColumn < columns / 2)
            {
                PanelScrollBar.Value = 0;
                return;
            }

            PanelScrollBar.Value = indexColumn - (columns + 1) / 2;
        }

        private void OnParameterChanged()
        {
            // Does nothing until UpdateViewPortSize has produced both dimensions, which also means
            // _viewModel was set.
            if (_thumbnailMatrixDimension.Height.Equals(0) || _thumbnailMatrixDimension.Width.Equals(0))
            {
                return;
            }

            PanelScrollBar.ViewportSize = _thumbnailMatrixDimension.Width;
            EnableTheScrollBar();
            // Maximum is the last start column: 20 thumbnails in 2 rows and 4.5 columns give
            // ceil(10) - 4.5 + 1 = 6.5, and the following recentre means every size or count
            // change also rescrolls.
            PanelScrollBar.Maximum = Math.Ceiling(TotalThumbnailNumber / _thumbnailMatrixDimension.Height) - _thumbnailMatrixDimension.Width + 1;

            ScrollToThumbnail(_viewModel.SelectedBufferIndex);
        }

        private void UpdateViewPortSize()
        {
            if (ThumbnailActualSize.Height == 0 || ThumbnailActualSize.Width == 0)
            {
                return;
            }

            // Columns are fractional so a partly visible thumbnail counts; rows are floored and
            // kept at least 1. Example: control width 360, touch surface height 170 and 80-pixel
            // square thumbnails give 4.5 columns and 2 rows.
            float width = (float)ActualWidth / ThumbnailActualSize.Width;
            int height = Convert.ToInt32(Math.Floor(TouchSurface.ActualHeight / ThumbnailActualSize.Height));
            height = Math.Max(1, height);

            _thumbnailMatrixDimension = new SizeF(width, height);
            // The view model receives Size.Ceiling of the fractional matrix.
            _viewModel.ThumbnailMatrixDimensions = Size.Ceiling(_thumbnailMatrixDimension);
        }

        private static void OnTotalThumbnailNumberChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if (dependencyObject is WaveformNavigatorPanel c)
            {
                // Routes bound changes through the setter, which recomputes the scroll range.
                c.TotalThumbnailNumber = Convert.ToInt32(e.NewValue);
            }
        }

        private static void OnItemsSourceChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if (dependencyObject is WaveformNavigatorPanel c)
            {
                // Each new ItemsSource value has its items appended as views; views from a
                // previous source stay on Surface.
                c.AddThumbnails(e.NewValue as IEnumerable);
            }
        }

        private static void OnThumbnailSizeChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if (dependencyObject is WaveformNavigatorPanel c)
            {
                // Same re-entry as the thumbnail count: the setter sees an equal value and
                // returns, so the layout is recomputed here.
                c.ThumbnailActualSize = (Size)e.NewValue;
                c.UpdateViewPortSize();
                c.OnParameterChanged();
            }
        }

        private void OnIncrementButtonClick(object sender, RoutedEventArgs e)
        {
            // Waits on the main-thread invocation, so the click returns only after the page step
            // has been applied.
            _synchronizer
                .InvokeOnMainThreadAsync(UpdateScrollBarValueRight)
                .Wait();
        }

        private bool UpdateScrollBarValueRight()
        {
            // Pages by whole visible columns from the truncated value: 2.75 with 4.5 columns
            // becomes 2 + 4 = 6.
            PanelScrollBar.Value = (int)PanelScrollBar.Value + (int)_thumbnailMatrixDimension.Width;
            return true;
        }

        private void OnDecrementButtonClick(object sender, RoutedEventArgs e)
        {
            _synchronizer
                .InvokeOnMainThreadAsync(UpdateScrollBarValueLeft)
                .Wait();
        }

        private bool UpdateScrollBarValueLeft()
        {
            // Same truncation as the right step: 6.5 with 4.5 columns becomes 6 - 4 = 2.
            PanelScrollBar.Value = (int)PanelScrollBar.Value - (int)_thumbnailMatrixDimension.Width;
            return true;
        }
    }
}
