using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using NorleFen.Viewports.Enums;
using Velbebex.GarraRio;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Graph;
using Velbebex.ViewModels.Spectrum;
using Velbebex.ViewModels.MathsChannels;
using Velbebex.ViewModels.ReferenceWaveforms;
using Velbebex.ViewModels.Rulers;
using Velbebex.ViewModels.Viewports.GraphMember;
using Velbebex.ViewModels.Viewports.UtilityViewports.WaveformNavigator;
using Velbebex.ViewModels.WaveformNavigator;

namespace Velbebex.ViewModels.Viewports.MainViewportGrid
{
    /// <summary>
    /// The scope display: the main window's viewport grid (the first of <see cref="ViewportGrids"/>, starting
    /// with one graph) and a grid for each window of views torn off it. It makes the views (graphs named
    /// Scope 1, Scope 2 ...; one navigator), moves them between grids, and closes them.
    /// </summary>
    public sealed partial class MainViewportGridViewModel : ViewModelBase
    {
        private readonly IScheduler _scheduler;
        private readonly SpectrumViewModel _spectrum;
        private readonly MathsChannelsViewModel _maths;
        private readonly ReferenceWaveformAddSectionViewModel _references;
        private readonly List<MemberHeaderViewModel> _undocked = new List<MemberHeaderViewModel>();
        private GraphViewModel _selectedGraph;

        /// <summary>
        /// The scope display of the scope model the program started, drawn on the main thread, its graphs with the
        /// program's maths channels and reference waveforms.
        /// </summary>
        public MainViewportGridViewModel(ScopeModel model)
            : this(model, VelbebexIoC.Default.Resolve<ISynchronizer>().MainScheduler, VelbebexIoC.Default.Resolve<SpectrumViewModel>(),
                   VelbebexIoC.Default.Resolve<MathsChannelsViewModel>(), VelbebexIoC.Default.Resolve<ReferenceWaveformAddSectionViewModel>())
        {
        }

        /// <param name="spectrum">The spectrum the graphs show in the spectrum mode.</param>
        internal MainViewportGridViewModel(ScopeModel model, IScheduler scheduler, SpectrumViewModel spectrum = null,
            MathsChannelsViewModel maths = null, ReferenceWaveformAddSectionViewModel references = null)
        {
            Model = model;
            _scheduler = scheduler;
            _spectrum = spectrum;
            _maths = maths;
            _references = references;
            MainGrid = new ViewportGridViewModel(this, false);
            ViewportGrids.Add(MainGrid);
            AddView = new RelayCommand<ViewportMemberType>(type => Show(type));
            MainGrid.Add(CreateGraphMember());
        }

        public ScopeModel Model { get; }

        /// <summary>The main window's grid, then a grid a window of torn-off views.</summary>
        public ObservableCollection<ViewportGridViewModel> ViewportGrids { get; } = new ObservableCollection<ViewportGridViewModel>();

        public ViewportGridViewModel MainGrid { get; }

        /// <summary>Every view of every grid.</summary>
        public IReadOnlyList<MemberHeaderViewModel> Members => ViewportGrids.SelectMany(grid => grid.Members).ToList();

        /// <summary>
        /// The graph last selected (at first the first graph): the one the rulers' and annotations' tools act on;
        /// null while there is no graph.
        /// </summary>
        public GraphViewModel SelectedGraph
        {
            get
            {
                var graphs = Members.OfType<GraphMemberHeaderViewModel>().Select(member => member.Graph).ToList();
                return graphs.Contains(_selectedGraph) ? _selectedGraph : graphs.FirstOrDefault();
            }
        }

        /// <summary>The times (from the trigger, in seconds) of the <see cref="SelectedGraph"/>'s time rulers while both are on it.</summary>
        public (double Start, double End)? TimeRulers =>
            SelectedGraph?.Rulers.Get(RulerKind.Time, null, 0) is double start && SelectedGraph.Rulers.Get(RulerKind.Time, null, 1) is double end
                ? (start, end)
                : ((double, double)?)null;

        /// <summary>
        /// Hands <paramref name="read"/> the times (from the trigger, in seconds) of the <see cref="SelectedGraph"/>'s
        /// time rulers while both are on it: now, and as they move or another graph is selected.
        /// </summary>
        public void FollowTimeRulers(Action<double, double> read)
        {
            RulersViewModel rulers = null;
            EventHandler moved = (sender, e) =>
            {
                var times = TimeRulers;
                if (times != null)
                    read(times.Value.Start, times.Value.End);
            };
            void Follow()
            {
                if (rulers != null)
                    rulers.Changed -= moved;
                rulers = SelectedGraph?.Rulers;
                if (rulers != null)
                    rulers.Changed += moved;
                moved(this, EventArgs.Empty);
            }

            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(SelectedGraph))
                    Follow();
            };
            Follow();
        }

        /// <summary>Adds a view of the kind given (a graph, or the navigator) to the main window.</summary>
        public ICommand AddView { get; }

        /// <summary>
        /// Adds a new graph (of the kind <see cref="ViewportMemberType.Graph"/>), or shows the one view of another
        /// kind, adding it the first time.
        /// </summary>
        public MemberHeaderViewModel Show(ViewportMemberType type)
        {
            switch (type)
            {
                case ViewportMemberType.Graph:
                    var graph = CreateGraphMember();
                    MainGrid.Add(graph);
                    return graph;
                case ViewportMemberType.ThumbnailViewer:
                    return ShowUtility(type, () => new ThumbnailViewerMemberHeaderViewModel(new ThumbnailViewerViewModel(Model, _scheduler)));
                default:
                    throw new NotSupportedException("The scope display makes no " + type + " view.");
            }
        }

        /// <summary>
        /// Shows the view of a kind there is one of: brought forward where it is, or made and added to the main
        /// window.
        /// </summary>
        public T ShowUtility<T>(ViewportMemberType type, Func<T> create)
            where T : MemberHeaderViewModel
        {
            var member = Members.OfType<T>().FirstOrDefault(existing => existing.MemberType == type);
            if (member == null)
            {
                member = create();
                MainGrid.Add(member);
            }
            else
            {
                member.Viewport.Select(member);
            }

            member.IsByTypeSelected = true;
            return member;
        }

        /// <summary>A view was selected: a graph becomes the <see cref="SelectedGraph"/>.</summary>
        internal void OnSelected(MemberHeaderViewModel member)
        {
            if (member is GraphMemberHeaderViewModel graph)
            {
                _selectedGraph = graph.Graph;
                RaisePropertyChanged(nameof(SelectedGraph));
            }
        }

        /// <summary>A new graph of the scope model, named after the lowest number no graph has.</summary>
        internal GraphMemberHeaderViewModel CreateGraphMember()
        {
            var names = new HashSet<string>(Members.OfType<GraphMemberHeaderViewModel>().Select(member => member.Name));
            var number = 1;
            while (names.Contains("Scope " + number))
                number++;
            return new GraphMemberHeaderViewModel(new GraphViewModel(Model, _scheduler, _spectrum, _maths, _references) { Name = "Scope " + number });
        }

        /// <summary>Tears a view off into a window (a grid) of its own.</summary>
        internal void Tear(MemberHeaderViewModel member)
        {
            var from = member.Viewport?.Grid;
            if (from == null || !from.CanTear)
                return;
            from.Remove(member);
            var grid = new ViewportGridViewModel(this, true);
            grid.SetScaleFactor(from.ScaleFactorX, from.ScaleFactorY);
            grid.Add(member);
            ViewportGrids.Add(grid);
        }

        /// <summary>Docks a dropped view where the request says, on <paramref name="target"/>.</summary>
        internal void Dock(DockingRequest request, ViewportViewModel target)
        {
            var member = Members.FirstOrDefault(m => m.MemberId == request.MemberId) ?? _undocked.FirstOrDefault(m => m.MemberId == request.MemberId);
            if (member == null || member.Viewport == target)
                return;
            _undocked.Remove(member);
            member.Viewport?.Grid.Remove(member);
            target.Grid.Add(member, target, request.Position);
        }

        /// <summary>Takes a view off the grids and ends it.</summary>
        internal void Close(MemberHeaderViewModel member)
        {
            member.Viewport?.Grid.Remove(member);
            _undocked.Remove(member);
            member.Dispose();
        }

        /// <summary>Closes a torn-off window: its views go back to the main window. The main window's grid stays.</summary>
        internal void CloseGrid(ViewportGridViewModel grid)
        {
            if (grid == MainGrid || !ViewportGrids.Contains(grid))
                return;
            foreach (var member in grid.Members)
            {
                member.Viewport.Remove(member);
                MainGrid.Add(member);
            }

            RemoveGrid(grid);
        }

        /// <summary>A torn-off grid that holds no view any more goes with its window.</summary>
        internal void RemoveGrid(ViewportGridViewModel grid)
        {
            if (ViewportGrids.Remove(grid))
                grid.Dispose();
        }

        /// <summary>A view taken out of its grid as it is dragged onto another, until it is docked there.</summary>
        internal void Undock(MemberHeaderViewModel member)
        {
            if (member.Viewport == null)
                return;
            _undocked.Add(member);
            member.Viewport.Grid.Remove(member);
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            foreach (var member in Members.Concat(_undocked).ToList())
                member.Dispose();
            foreach (var grid in ViewportGrids)
                grid.Dispose();
        }
    }

    /// <summary>
    /// The header of a view that shows a whole viewport grid (the main window's grid held as a view).
    /// </summary>
    public sealed partial class MainViewportGridHeaderViewModel : MemberHeaderViewModel
    {
        public MainViewportGridHeaderViewModel(ViewportGridViewModel grid)
            : base(ViewportMemberType.Graph, "Views", grid)
        {
        }
    }
}
