using System;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using NorleFen.Viewports.Enums;
using Velbebex.Common.Types.Views;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Viewports
{
    /// <summary>
    /// A view in a viewport (a graph, the waveform navigator, notes ...): the tab that heads it and its body.
    /// Several views may share a viewport as tabs; the selected one shows. A view can be torn off into a window
    /// of its own, docked into another viewport, or closed.
    /// </summary>
    public abstract partial class MemberHeaderViewModel : ViewModelBase
    {
        private string _name;
        private bool _isSelected;
        private bool _isByTypeSelected;

        protected MemberHeaderViewModel(ViewportMemberType memberType, string name, object content)
        {
            MemberType = memberType;
            _name = name;
            Body = ShouldDispose(new MemberBodyViewModel(content));
            SelectCommand = new RelayCommand(() => Viewport?.Select(this));
            CloseCommand = new RelayCommand(() => Viewport?.Grid.Owner.Close(this));
            TearCommand = new RelayCommand(() => Viewport?.Grid.Owner.Tear(this), () => Viewport?.Grid.CanTear ?? false);
            DockCommand = new RelayCommand(() => Viewport?.Grid.Owner.Undock(this));
        }

        /// <summary>Identifies the view while it is dragged between viewports and windows.</summary>
        public Guid MemberId { get; } = Guid.NewGuid();

        public ViewportMemberType MemberType { get; }

        /// <summary>The title of the view's tab.</summary>
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public MemberBodyViewModel Body { get; }

        /// <summary>The viewport that holds the view; null while it is held by none.</summary>
        public ViewportViewModel Viewport { get; internal set; }

        /// <summary>True for the view its viewport shows.</summary>
        public bool IsSelected
        {
            get => _isSelected;
            internal set
            {
                if (SetProperty(ref _isSelected, value))
                    Body.IsVisible = value;
            }
        }

        /// <summary>True once the view has been asked for by its kind (a tool showing it): its window comes forward.</summary>
        public bool IsByTypeSelected
        {
            get => _isByTypeSelected;
            internal set => SetProperty(ref _isByTypeSelected, value);
        }

        /// <summary>Shows the view in its viewport.</summary>
        public ICommand SelectCommand { get; }

        /// <summary>Takes the view off the grids and ends it.</summary>
        public ICommand CloseCommand { get; }

        /// <summary>Tears the view off into a window of its own; not for the only view of its grid.</summary>
        public RelayCommand TearCommand { get; }

        /// <summary>Takes the view out of its viewport as it is dropped on another (which then docks it).</summary>
        public ICommand DockCommand { get; }
    }

    /// <summary>
    /// The body of a view: what it shows (<see cref="MemberContent"/>, the view model its view is found for), shown
    /// while its tab is selected, over the whole screen on request.
    /// </summary>
    public sealed partial class MemberBodyViewModel : ViewModelBase
    {
        private bool _isVisible;
        private bool _shouldFullscreen;

        internal MemberBodyViewModel(object memberContent)
        {
            MemberContent = memberContent;
            EnterFullscreen = new RelayCommand(() => ShouldFullscreen = true);
            LeaveFullscreen = new RelayCommand(() => ShouldFullscreen = false);
        }

        /// <summary>The view model the body shows (a graph, the navigator ...).</summary>
        public object MemberContent { get; }

        public bool IsVisible
        {
            get => _isVisible;
            internal set => SetProperty(ref _isVisible, value);
        }

        /// <summary>True while the body fills the screen.</summary>
        public bool ShouldFullscreen
        {
            get => _shouldFullscreen;
            set => SetProperty(ref _shouldFullscreen, value);
        }

        public ICommand EnterFullscreen { get; }

        public ICommand LeaveFullscreen { get; }
    }

    /// <summary>A view dropped on a viewport: which view, and on which of the viewport's dock glyphs.</summary>
    public sealed class DockingRequest
    {
        public DockingRequest(Guid memberId, DockPosition position)
        {
            MemberId = memberId;
            Position = position;
        }

        public Guid MemberId { get; }

        public DockPosition Position { get; }
    }
}
