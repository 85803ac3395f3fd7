using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Viewports
{
    /// <summary>
    /// A cell of a viewport grid: the views it holds as tabs, one shown at a time, at its place in the grid
    /// (<see cref="Location"/>: column and row) over <see cref="Span"/> columns and rows. A view dropped on it
    /// docks beside it or, on its centre, joins its tabs.
    /// </summary>
    public sealed partial class ViewportViewModel : ViewModelBase
    {
        private Point _location;
        private Size _span = new Size(1, 1);
        private bool _isHovered;

        internal ViewportViewModel(ViewportGridViewModel grid)
        {
            Grid = grid;
            DockCommand = new RelayCommand<DockingRequest>(request => Grid.Owner.Dock(request, this));
            HoverCommand = new RelayCommand<bool>(hovering => IsHovered = hovering);
        }

        public ViewportGridViewModel Grid { get; }

        /// <summary>The views of the viewport, as its tabs.</summary>
        public ObservableCollection<MemberHeaderViewModel> MemberHeaders { get; } = new ObservableCollection<MemberHeaderViewModel>();

        /// <summary>The view shown; null while the viewport holds none.</summary>
        public MemberHeaderViewModel SelectedMember => MemberHeaders.FirstOrDefault(member => member.IsSelected);

        /// <summary>The viewport's column (X) and row (Y) in its grid.</summary>
        public Point Location
        {
            get => _location;
            internal set => SetProperty(ref _location, value);
        }

        /// <summary>Columns (Width) and rows (Height) the viewport covers.</summary>
        public Size Span
        {
            get => _span;
            internal set => SetProperty(ref _span, value);
        }

        /// <summary>Views can be dropped on every viewport.</summary>
        public bool IsDockingEnabled => true;

        /// <summary>True while a view is dragged over the viewport.</summary>
        public bool IsHovered
        {
            get => _isHovered;
            private set => SetProperty(ref _isHovered, value);
        }

        /// <summary>Docks the view a <see cref="DockingRequest"/> names where it was dropped on this viewport.</summary>
        public ICommand DockCommand { get; }

        /// <summary>A view is dragged over the viewport (true) or off it (false).</summary>
        public ICommand HoverCommand { get; }

        /// <summary>Shows one of the viewport's views.</summary>
        internal void Select(MemberHeaderViewModel member)
        {
            foreach (var header in MemberHeaders)
                header.IsSelected = header == member;
            RaisePropertyChanged(nameof(SelectedMember));
            Grid.Owner.OnSelected(member);
        }

        internal void Add(MemberHeaderViewModel member, int index = -1)
        {
            member.Viewport = this;
            MemberHeaders.Insert(index < 0 ? MemberHeaders.Count : index, member);
            Select(member);
        }

        internal void Remove(MemberHeaderViewModel member)
        {
            if (!MemberHeaders.Remove(member))
                return;
            member.Viewport = null;
            member.IsSelected = false;
            if (SelectedMember == null && MemberHeaders.Count > 0)
                Select(MemberHeaders[MemberHeaders.Count - 1]);
        }
    }
}
