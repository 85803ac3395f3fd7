using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GarraRio.Wpf.Controls;
using GarraRio.Wpf.Helpers.Definitions;
using Velbebex.Common.Types.DataPresentation;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.SerialDecoding.Table;
using Velbebex.ViewModels.Viewports.UtilityViewports;
using GarraRio.Wpf.Controls.Table;
using ConverterSupport;
using Dimensions = GarraRio.Wpf.Helpers.Definitions.Dimensions;
using TextAlignment = Velbebex.Common.Types.DataPresentation.TextAlignment;

namespace GarraRio.Wpf.SerialDecoding.Table
{
    /// <summary>
    /// Serial decoding table view.
    /// </summary>
    internal sealed partial class SerialDecodingTableView : UserControl
    {
        /// <summary>
        /// Gets or sets the column alignments.
        /// </summary>
        /// <value>
        /// The column alignments.
        /// </value>
        public TextAlignment[] ColumnAlignments
        {
            get => (TextAlignment[])GetValue(ColumnAlignmentsProperty);
            set => SetValue(ColumnAlignmentsProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the control label is visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the control label is visible; otherwise, <c>false</c>.
        /// </value>
        public Visibility ControlLabelVisible
        {
            get => (Visibility)GetValue(ControlLabelVisibleProperty);
            set => SetValue(ControlLabelVisibleProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the trace control is visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the trace control is visible; otherwise, <c>false</c>.
        /// </value>
        public Visibility TraceControlVisible
        {
            get => (Visibility)GetValue(TraceControlVisibleProperty);
            set => SetValue(TraceControlVisibleProperty, value);
        }

        /// <summary>
        /// The column alignments property.
        /// </summary>
        public static readonly DependencyProperty ColumnAlignmentsProperty = DependencyProperty.Register(
            nameof(ColumnAlignments),
            typeof(TextAlignment[]),
            typeof(SerialDecodingTableView),
            new PropertyMetadata(null));

        /// <summary>
        /// The control label visible property.
        /// </summary>
        public static readonly DependencyProperty ControlLabelVisibleProperty = DependencyProperty.Register(
            nameof(ControlLabelVisible),
            typeof(Visibility),
            typeof(SerialDecodingTableView),
            new UIPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// The trace control visible property.
        /// </summary>
        public static readonly DependencyProperty TraceControlVisibleProperty = DependencyProperty.Register(
            nameof(TraceControlVisible),
            typeof(Visibility),
            typeof(SerialDecodingTableView),
            new UIPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// The viewModel for this view
        /// </summary>
        private SerialDecodingTableViewModel _viewModel;

        /// <summary>
        /// The previous table font size
        /// </summary>
        private double? _previousTableFontSize;

        /// <summary>
        /// The table backend store used to look up backends
        /// </summary>
        private readonly DefaultTableBackendStore _tableBackendManager =
            VelbebexIoC
                .Default
                .Resolve<DefaultTableBackendStore>();

        /// <summary>
        /// List of column widths when visibility toggling occurs
        /// </summary>
        private readonly IList<int> _columnWidths = new List<int>();

        /// <summary>
        /// Initialises a new instance of the <see cref="SerialDecodingTableView"/> class.
        /// </summary>
        public SerialDecodingTableView()
        {
            InitializeComponent();

            DataContextChanged += OnDataContextChanged;
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        /// <summary>
        /// Called when [loaded].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Unloaded -= OnUnloaded;
            Unloaded += OnUnloaded;
            DataContextChanged -= OnDataContextChanged;
            DataContextChanged += OnDataContextChanged;

            // Seeding the previous font size here makes the scaling handler act only on later
            // changes. Before this runs the field is null and the handler returns early.
            _previousTableFontSize = DecoderTable.FontSize;

            UpdateRowHeightFromFontSize();
            // Null arguments are fine because the handler reads neither of them. With the seeded
            // size equal to the current size, no rescale happens on load.
            DecoderTableFontSizeChanged(null, null);
        }

        /// <summary>
        /// Called when [unloaded].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Unloaded -= OnUnloaded;
            DataContextChanged -= OnDataContextChanged;
        }

        /// <summary>
        /// Called when size has changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SizeChangedEventArgs"/> instance containing the event data.</param>
        private void TableSizeChanged(object sender, SizeChangedEventArgs e)
        {
            OnSizeChanged(e.NewSize.Width);
        }

        /// <summary>
        /// Basic algorithm to ensure the decoder options expander has a minimum size and
        /// set the visibility of the controls
        /// </summary>
        /// <param name="newControlsSize">The new size of the control.</param>
        private void OnSizeChanged(double newControlsSize)
        {
            // Width passed in is the whole view's width. When it exceeds the options row's
            // rendered width there is spare room, so hidden controls may be restored; otherwise
            // one control is hidden per call.
            if (newControlsSize > ControlsGrid.RenderSize.Width)
            {
                // Set the trace control and the control label visibilities according to the
                // visibility toggle stack
                if (_columnWidths.Count > 0)
                {
                    // A control is restored only once the options row is wider than the width
                    // recorded when the most recent control was hidden. This gap keeps the view
                    // from hiding and restoring the same control on every resize.
                    if ((int)ControlsGrid.RenderSize.Width > _columnWidths.LastOrDefault())
                    {
                        // Restore order is the reverse of hide order: the trace control returns
                        // first, then the label. One control comes back per call, and one stack
                        // entry is removed with it.
                        if (TraceControlVisible != Visibility.Visible)
                        {
                            TraceControlVisible = Visibility.Visible;
                        }
                        else if (ControlLabelVisible != Visibility.Visible)
                        {
                            ControlLabelVisible = Visibility.Visible;
                        }

                        // Remove deletes the first entry equal to the last value. If two hides
                        // recorded the same width, the earlier entry is removed rather than the
                        // top one. The count still drops by one, which keeps the stack length
                        // equal to the number of hidden controls.
                        _columnWidths.Remove(_columnWidths.LastOrDefault());
                    }
                }
            }
            else
            {
                // The label is hidden first, then the trace control. Once both are collapsed the
                // method returns without pushing, so the stack never holds more than two entries.
                if (ControlLabelVisible == Visibility.Visible)
                {
                    ControlLabelVisible = Visibility.Collapsed;
                }
                else if (TraceControlVisible == Visibility.Visible)
                {
                    TraceControlVisible = Visibility.Collapsed;
                }
                else
                {
                    return;
                }

                // Records the options row width at the moment of hiding. The restore branch
                // compares against this value later.
                _columnWidths.Add((int)ControlsGrid.RenderSize.Width);
            }
        }

        /// <summary>
        /// Called when size has changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SizeChangedEventArgs"/> instance containing the event data.</param>
        private void ControlGridSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Both size handlers share one algorithm and always pass the whole view's width, so
            // the comparison is the same whichever element resized.
            OnSizeChanged(ActualWidth);
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call
        /// <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            UpdateRowHeightFromFontSize();
        }

        /// <summary>
        /// Called when data context changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Data contexts of any other type are ignored, and _viewModel keeps its previous
            // value. Methods that use _viewModel assume it has been set.
            if (e.NewValue == null || !(e.NewValue is SerialDecodingTableViewModel viewModel))
            {
                return;
            }

            _viewModel = viewModel;

            // Columns are attached only when the backend for this member is a
            // DataGridTableBackend. Any other backend leaves the table unbound.
            if (_tableBackendManager.GetOrCreateTableBackend(_viewModel.MemberId) is DataGridTableBackend backend)
            {
                var vm = System.Linq.Expressions.Expression.Parameter(typeof(SerialDecodingTableViewModel));

                var lookupConverter = Resources["LookupConverter"] as ILookupConverter;

                var displayTypeExpression = System.Linq.Expressions.Expression.Convert(
                    System.Linq.Expressions.Expression.Property(vm, vm.Type.GetMethod("get_DisplayType", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { }, null)),
                    typeof(object));

                Binding displaytypeBinding = new Binding(System.Linq.Expressions.Expression.Lambda<Func<SerialDecodingTableViewModel, object>>(displayTypeExpression, vm).GetPropertyNameFromTypedExpression())
                {
                    Source = _viewModel
                };

                // The converter comes from this control's resources under the key
                // "LookupConverter". Without it the column binder cannot be built, so the method
                // stops by throwing.
                if (lookupConverter == null)
                {
                    throw new ArgumentNullException("Converter is null");
                }

                // The binder reports the per-column alignments through the callback, and the
                // callback stores them in ColumnAlignments.
                var context = new DataGridColumnBinder(DecoderTable, displaytypeBinding, lookupConverter, OnColumnAlignmentSurjection);

                backend.Attach(context);
            }
        }

        /// <summary>
        /// Called when [column alignment surjection].
        /// </summary>
        /// <param name="textAlignments">The text alignments.</param>
        private void OnColumnAlignmentSurjection(TextAlignment[] textAlignments)
        {
            ColumnAlignments = textAlignments;
        }

        /// <summary>
        /// Updates the size of the row height given the font size. From this point onwards, the row height will be proportional
        /// to the font size, so it will occupy the same proportional space for any font size
        /// </summary>
        private void UpdateRowHeightFromFontSize()
        {
            double previous = 0.0;

            var proposedRatio = new Dimensions().SerialDecodingTableRowHeight;

            previous = proposedRatio;

            var offset = 5;

            // The ratio is divided by ActualHeight, which is 0 before layout. In that case the
            // division gives infinity rather than an error. Example: a row height of 20, offset 5
            // and height 500 give (100+20+5)/500 = 0.25.
            var ratio = (5 * proposedRatio + previous + offset) / ActualHeight;

            // _viewModel must already be set. This method runs from OnApplyTemplate and OnLoaded,
            // and a null view model throws here.
            _viewModel.RatioChangeRequest.Execute(ratio);
        }

        /// <summary>
        /// Handle the resizing of columns when the font size changes.  Default WPF is to change the font sizes of
        /// columns with the rest.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DataTransferEventArgs"/> instance containing the event data.</param>
        private void DecoderTableFontSizeChanged(object sender, DataTransferEventArgs e)
        {
            var newSize = DecoderTable.FontSize;

            if (_previousTableFontSize == null)
            {
                return;
            }

            // Columns and row height are scaled by the ratio of new to old font size. Example:
            // going from 12 to 18 gives a scale of 1.5, so a 100 px column becomes 150 px.
            if (!_previousTableFontSize.Equals(newSize))
            {
                var scale = newSize / _previousTableFontSize.Value;

                foreach (DataGridColumn column in DecoderTable.Columns)
                {
                    // Using ActualWidth fixes star or auto columns to absolute pixel widths after
                    // the first rescale.
                    var colWidth = new DataGridLength(column.ActualWidth * scale);
                    column.Width = colWidth;
                }

                // If RowHeight is NaN (unset), it stays NaN after scaling.
                DecoderTable.RowHeight = DecoderTable.RowHeight * scale;

                // Updated only after scaling, so the next change is measured from the size now
                // shown.
                _previousTableFontSize = newSize;
            }
        }

        /// <summary>
        /// Handles the Sorting event of the OnSortingDataGrid control.
        /// </summary>
        /// <param name="source">The source of the event.</param>
        /// <param name="e">The <see cref="DataGridSortingEventArgs"/> instance containing the event data.</param>
        private void OnOnSortingDataGrid(object source, DataGridSortingEventArgs e)
        {
            // Sorting is left to the DataGrid's default behaviour when no DataGridTableBackend
            // exists for this member.
            if (!(_tableBackendManager.GetOrCreateTableBackend(_viewModel.MemberId) is DataGridTableBackend backend))
            {
                return;
            }

            // Disable the automatic sorting.
            e.Handled = true;

            // Toggle the current sorting method.
            ListSortDirection? direction = e.Column.SortDirection;
            // An unsorted column (null direction) sorts ascending first; after that each click
            // flips the direction.
            ListSortDirection directionToSort = (direction == ListSortDirection.Ascending) ? ListSortDirection.Descending : ListSortDirection.Ascending;
            e.Column.SortDirection = directionToSort;

            // Apply custom sorting.
            var columnIndex = e.Column.DisplayIndex;
            // DisplayIndex is the column's on-screen position. If columns are reordered, this
            // index is what the backend receives.
            var sortDirection = directionToSort == ListSortDirection.Ascending ? SortDirection.Ascending : SortDirection.Descending;
            backend.ApplySort(sortDirection, columnIndex);
        }
    }
}
