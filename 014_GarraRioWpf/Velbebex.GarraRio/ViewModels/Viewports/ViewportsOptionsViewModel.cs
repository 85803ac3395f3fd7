using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using GarraRio.Common.ViewModels.Viewports;
using NorleFen.Viewports.Enums;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Graph;
using Velbebex.ViewModels.Viewports.GraphMember;
using Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel;
using Velbebex.ViewModels.Viewports.MainViewportGrid;

namespace Velbebex.ViewModels.Viewports
{
    /// <summary>
    /// The viewports' options (opened from the Viewports tool): views to add, the layouts to choose from for the
    /// main window's grid, the views it holds (to rename or close), and the axes' layout.
    /// </summary>
    public sealed partial class ViewportsOptionsViewModel : ViewModelBase
    {
        private readonly MainViewportGridViewModel _display;

        public ViewportsOptionsViewModel(MainViewportGridViewModel display)
        {
            _display = display;
            AddViews = new[]
            {
                new AddViewsItemViewModel("Scope", ViewportMemberType.Graph, display),
                new AddViewsItemViewModel("Navigator", ViewportMemberType.ThumbnailViewer, display),
            };
            Layouts = Enumerable.Range(1, 3)
                .SelectMany(rows => Enumerable.Range(1, 3).Select(columns => new LayoutViewsViewModel(columns, rows, () => Choose(columns, rows))))
                .ToList();
            AutoArrangeAxes = new RelayCommand(() =>
            {
                foreach (var graph in display.Members.Select(member => member.Body.MemberContent).OfType<GraphViewModel>())
                    graph.ResetZoom.Execute(null);
            });
            EventHandler changed = (sender, e) => Refresh();
            display.MainGrid.MembersChanged += changed;
            ShouldDispose(System.Reactive.Disposables.Disposable.Create(() => display.MainGrid.MembersChanged -= changed));
            Refresh();
        }

        /// <summary>The kinds of view the main window can take.</summary>
        public IReadOnlyList<AddViewsItemViewModel> AddViews { get; }

        /// <summary>The layouts of the main window's grid, one to three columns by one to three rows.</summary>
        public IReadOnlyList<LayoutViewsViewModel> Layouts { get; }

        /// <summary>The main window's views, with their names.</summary>
        public IReadOnlyList<ViewNameViewModel> Views { get; private set; } = new ViewNameViewModel[0];

        /// <summary>Shows every graph's whole buffer again, each channel over its whole range.</summary>
        public ICommand AutoArrangeAxes { get; }

        private void Choose(int columns, int rows) => _display.MainGrid.SetLayout(columns, rows);

        private void Refresh()
        {
            var grid = _display.MainGrid;
            foreach (var layout in Layouts)
                layout.IsSelected = layout.Columns == grid.Columns && layout.Rows == grid.Rows;
            Views = grid.Members.Select(member => new ViewNameViewModel(member)).ToList();
            RaisePropertyChanged(nameof(Views));
        }
    }

    /// <summary>A kind of view to add to the main window.</summary>
    public sealed partial class AddViewsItemViewModel : ViewModelBase
    {
        internal AddViewsItemViewModel(string name, ViewportMemberType type, MainViewportGridViewModel display)
        {
            Name = name;
            Type = type;
            Add = new RelayCommand(() => display.Show(type));
        }

        public string Name { get; }

        public ViewportMemberType Type { get; }

        public ICommand Add { get; }
    }
}

namespace GarraRio.Common.ViewModels.Viewports
{
    /// <summary>
    /// A layout to choose for the main window's grid: its columns and rows, drawn as a square a cell.
    /// </summary>
    public sealed partial class LayoutViewsViewModel : ViewModelBase
    {
        private bool _isSelected;

        internal LayoutViewsViewModel(int columns, int rows, Action choose)
        {
            Columns = columns;
            Rows = rows;
            Squares = Enumerable.Range(0, columns * rows).Select(i => new ViewSquareViewModel(i % columns, i / columns)).ToList();
            Select = new RelayCommand(choose);
        }

        public int Columns { get; }

        public int Rows { get; }

        /// <summary>The layout's name, "2 x 3" (columns by rows).</summary>
        public string Name => Columns + " x " + Rows;

        public IReadOnlyList<ViewSquareViewModel> Squares { get; }

        /// <summary>True for the grid's layout now.</summary>
        public bool IsSelected
        {
            get => _isSelected;
            internal set => SetProperty(ref _isSelected, value);
        }

        public ICommand Select { get; }
    }

    /// <summary>A cell of a layout's drawing.</summary>
    public sealed class ViewSquareViewModel
    {
        internal ViewSquareViewModel(int column, int row)
        {
            Column = column;
            Row = row;
        }

        public int Column { get; }

        public int Row { get; }
    }

    /// <summary>A view of the main window by name: a graph's can be renamed; any can be closed.</summary>
    public sealed partial class ViewNameViewModel : ViewModelBase
    {
        private readonly Velbebex.ViewModels.Viewports.MemberHeaderViewModel _member;

        internal ViewNameViewModel(Velbebex.ViewModels.Viewports.MemberHeaderViewModel member)
        {
            _member = member;
            Close = member.CloseCommand;
        }

        public string Name
        {
            get => _member.Name;
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                    return;
                if (_member.Body.MemberContent is GraphViewModel graph)
                    graph.Name = value;
                else
                    _member.Name = value;
                RaisePropertyChanged();
            }
        }

        public ICommand Close { get; }

        /// <summary>The channels a graph shows, to turn on and off; null for a view of another kind.</summary>
        public ViewChannelViewModel ViewChannels => (_member as GraphMemberHeaderViewModel)?.ViewChannels;
    }
}
