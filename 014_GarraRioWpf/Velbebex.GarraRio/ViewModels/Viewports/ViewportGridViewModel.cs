using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Views;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Graph;
using Velbebex.ViewModels.Viewports.MainViewportGrid;

namespace Velbebex.ViewModels.Viewports
{
    /// <summary>
    /// A grid of viewports: the main window's, or a window of views torn off it (a utility grid). Its viewports
    /// fill <see cref="Columns"/> by <see cref="Rows"/> cells row by row (the rest of the last row stays empty, since
    /// the splitters run right across the grid); splitters between the columns and rows share the space out. Choosing a layout regroups the
    /// views (extra ones join the last cell as tabs; empty cells get a new graph); adding a view grows the grid
    /// to hold it, and taking one away shrinks it.
    /// </summary>
    public partial class ViewportGridViewModel : ViewModelBase
    {
        /// <summary>The most columns or rows a layout has.</summary>
        public const int MaxCells = 4;

        private int _columns = 1;
        private int _rows = 1;

        internal ViewportGridViewModel(MainViewportGridViewModel owner, bool isUtilityViewportGrid)
        {
            Owner = owner;
            IsUtilityViewportGrid = isUtilityViewportGrid;
            CloseGrid = new RelayCommand(() => owner.CloseGrid(this));
        }

        public MainViewportGridViewModel Owner { get; }

        /// <summary>Raised when a view joins or leaves the grid, or the layout changes.</summary>
        public event EventHandler MembersChanged;

        /// <summary>True for a window of views torn off the main window.</summary>
        public bool IsUtilityViewportGrid { get; }

        public ObservableCollection<ViewportViewModel> Viewports { get; } = new ObservableCollection<ViewportViewModel>();

        /// <summary>The splitters between columns (each a ratio across the grid).</summary>
        public ObservableCollection<ViewportGridSplitterViewModel> HorizontalSplitters { get; } = new ObservableCollection<ViewportGridSplitterViewModel>();

        /// <summary>The splitters between rows (each a ratio down the grid).</summary>
        public ObservableCollection<ViewportGridSplitterViewModel> VerticalSplitters { get; } = new ObservableCollection<ViewportGridSplitterViewModel>();

        public int Columns => _columns;

        public int Rows => _rows;

        /// <summary>Every view of the grid, viewport by viewport, tabs in order.</summary>
        public IReadOnlyList<MemberHeaderViewModel> Members => Viewports.SelectMany(viewport => viewport.MemberHeaders).ToList();

        /// <summary>Closes the grid's window: its views go back to the main window.</summary>
        public ICommand CloseGrid { get; }

        public double ScaleFactorX { get; private set; } = 1;

        public double ScaleFactorY { get; private set; } = 1;

        /// <summary>A view may be torn off while the grid holds another.</summary>
        internal bool CanTear => Members.Count > 1;

        /// <summary>The display's scale (device pixels a unit), which the graphs draw at.</summary>
        public void SetScaleFactor(double scaleX, double scaleY)
        {
            ScaleFactorX = scaleX;
            ScaleFactorY = scaleY;
            foreach (var member in Members)
                ApplyScale(member);
        }

        /// <summary>
        /// Lays the grid out in <paramref name="columns"/> by <paramref name="rows"/> viewports (1 to
        /// <see cref="MaxCells"/> each). Views beyond the cells join the last cell as tabs; empty cells get a new
        /// graph.
        /// </summary>
        public void SetLayout(int columns, int rows)
        {
            if (columns < 1 || rows < 1 || columns > MaxCells || rows > MaxCells)
                throw new ArgumentOutOfRangeException(nameof(columns), columns + " x " + rows, "A layout has 1 to " + MaxCells + " columns and rows.");
            var cells = columns * rows;
            foreach (var extra in Viewports.Skip(cells).ToList())
            {
                foreach (var member in extra.MemberHeaders.ToList())
                {
                    extra.Remove(member);
                    Viewports[cells - 1].Add(member);
                }

                Viewports.Remove(extra);
                extra.Dispose();
            }

            while (Viewports.Count < cells)
                AddViewport(Owner.CreateGraphMember(), Viewports.Count);
            Arrange(columns, rows);
        }

        /// <summary>
        /// Adds a view: on <paramref name="target"/>'s centre as one of its tabs; else in a viewport of its own,
        /// before the target (left, top) or after it (right, bottom, or at the end without one).
        /// </summary>
        internal void Add(MemberHeaderViewModel member, ViewportViewModel target = null, DockPosition position = DockPosition.None)
        {
            ApplyScale(member);
            if (target != null && position == DockPosition.Center)
            {
                target.Add(member);
                RaiseCanTearChanged();
                MembersChanged?.Invoke(this, EventArgs.Empty);
                return;
            }

            var index = target == null ? Viewports.Count
                : Viewports.IndexOf(target) + (position == DockPosition.Left || position == DockPosition.Top ? 0 : 1);
            AddViewport(member, index);
            var columns = _columns;
            var rows = _rows;
            while (columns * rows < Viewports.Count)
            {
                if (rows <= columns)
                    rows++;
                else
                    columns++;
            }

            Arrange(columns, rows);
        }

        /// <summary>Takes a view out of the grid; an empty viewport goes and the grid shrinks to what is left.</summary>
        internal void Remove(MemberHeaderViewModel member)
        {
            var viewport = member.Viewport;
            if (viewport == null || viewport.Grid != this)
                return;
            viewport.Remove(member);
            if (viewport.MemberHeaders.Count == 0)
            {
                Viewports.Remove(viewport);
                viewport.Dispose();
                Arrange(_columns, _rows);
            }

            RaiseCanTearChanged();
            MembersChanged?.Invoke(this, EventArgs.Empty);
            if (IsUtilityViewportGrid && Viewports.Count == 0)
                Owner.RemoveGrid(this);
        }

        /// <summary>A splitter moved: its neighbours may not pass it.</summary>
        internal void OnSplitterMoved(ViewportGridSplitterViewModel splitter)
        {
            UpdateLimits(splitter.IsHorizontal ? HorizontalSplitters : VerticalSplitters);
        }

        private void AddViewport(MemberHeaderViewModel member, int index)
        {
            var viewport = new ViewportViewModel(this);
            viewport.Add(member);
            Viewports.Insert(index, viewport);
        }

        /// <summary>
        /// Places the viewports row by row in a grid of (at most) the columns given and as many rows as they
        /// need, a cell each. The splitters are set out evenly when the layout
        /// changes.
        /// </summary>
        private void Arrange(int columns, int rows)
        {
            var count = Math.Max(1, Viewports.Count);
            columns = Math.Max(1, Math.Min(columns, count));
            rows = Math.Max(1, Math.Min(rows, (count + columns - 1) / columns));
            for (var i = 0; i < Viewports.Count; i++)
            {
                var viewport = Viewports[i];
                viewport.Location = new Point(i % columns, i / columns);
            }

            if (columns != _columns || rows != _rows || HorizontalSplitters.Count != columns - 1 || VerticalSplitters.Count != rows - 1)
            {
                _columns = columns;
                _rows = rows;
                ResetSplitters(HorizontalSplitters, columns, true);
                ResetSplitters(VerticalSplitters, rows, false);
                RaisePropertyChanged(nameof(Columns));
                RaisePropertyChanged(nameof(Rows));
            }

            RaiseCanTearChanged();
            MembersChanged?.Invoke(this, EventArgs.Empty);
        }

        private void ResetSplitters(ObservableCollection<ViewportGridSplitterViewModel> splitters, int cells, bool isHorizontal)
        {
            foreach (var splitter in splitters.ToList())
            {
                splitters.Remove(splitter);
                splitter.Dispose();
            }

            for (var i = 1; i < cells; i++)
                splitters.Add(new ViewportGridSplitterViewModel(this, isHorizontal, i, (double)i / cells));
            UpdateLimits(splitters);
        }

        private static void UpdateLimits(IList<ViewportGridSplitterViewModel> splitters)
        {
            for (var i = 0; i < splitters.Count; i++)
            {
                splitters[i].LowerValue = i == 0 ? 0 : splitters[i - 1].AxisRatioValue;
                splitters[i].UpperValue = i == splitters.Count - 1 ? 1 : splitters[i + 1].AxisRatioValue;
            }
        }

        private void ApplyScale(MemberHeaderViewModel member)
        {
            if (member.Body.MemberContent is GraphViewModel graph)
            {
                graph.ScaleFactorX = ScaleFactorX;
                graph.ScaleFactorY = ScaleFactorY;
            }
        }

        private void RaiseCanTearChanged()
        {
            foreach (var member in Members)
                member.TearCommand.NotifyCanExecuteChanged();
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            foreach (var viewport in Viewports)
                viewport.Dispose();
            foreach (var splitter in HorizontalSplitters.Concat(VerticalSplitters))
                splitter.Dispose();
        }
    }

    /// <summary>
    /// A splitter between two columns (horizontal: its ratio runs across) or rows of a viewport grid. It stays
    /// between its neighbours (<see cref="LowerValue"/> and <see cref="UpperValue"/>, the grid's edges for the
    /// outer ones).
    /// </summary>
    public sealed partial class ViewportGridSplitterViewModel : ViewModelBase
    {
        private readonly ViewportGridViewModel _grid;
        private double _axisRatioValue;
        private double _lowerValue;
        private double _upperValue = 1;
        private bool _isSetManually;

        internal ViewportGridSplitterViewModel(ViewportGridViewModel grid, bool isHorizontal, int index, double ratio)
        {
            _grid = grid;
            IsHorizontal = isHorizontal;
            Index = index;
            _axisRatioValue = ratio;
            UserSetRatioManually = new RelayCommand(() => IsSetManually = true);
        }

        /// <summary>The column (or row) that starts after the splitter: 1 for the first.</summary>
        public int Index { get; }

        /// <summary>True for a splitter between columns.</summary>
        public bool IsHorizontal { get; }

        public bool CanDrag => true;

        /// <summary>Where the splitter lies, a ratio of the grid's width (or height) from 0 to 1.</summary>
        public double AxisRatioValue
        {
            get => _axisRatioValue;
            set
            {
                if (SetProperty(ref _axisRatioValue, Math.Max(LowerValue, Math.Min(UpperValue, value))))
                    _grid.OnSplitterMoved(this);
            }
        }

        /// <summary>The splitter before it (0, the grid's edge, for the first).</summary>
        public double LowerValue
        {
            get => _lowerValue;
            internal set => SetProperty(ref _lowerValue, value);
        }

        /// <summary>The splitter after it (1 for the last).</summary>
        public double UpperValue
        {
            get => _upperValue;
            internal set => SetProperty(ref _upperValue, value);
        }

        /// <summary>True once the user has dragged the splitter.</summary>
        public bool IsSetManually
        {
            get => _isSetManually;
            private set => SetProperty(ref _isSetManually, value);
        }

        public ICommand UserSetRatioManually { get; }
    }
}
