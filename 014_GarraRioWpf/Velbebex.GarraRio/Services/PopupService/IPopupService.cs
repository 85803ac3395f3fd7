using System.Collections.Generic;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;

namespace Velbebex.Services.PopupService
{
    /// <summary>
    /// Shows views and view models as popups placed beside the controls they belong to.
    /// </summary>
    public interface IPopupService
    {
        /// <summary>
        /// Shows the view of <paramref name="viewModel"/> as a popup of the main view; <paramref name="relation"/>
        /// names the corner of both that meet (the default is replaced by the platform's).
        /// </summary>
        void ShowPopup(ViewModelBase viewModel, IPopupSettings settings, PopupRelation relation = default);

        /// <summary>
        /// Shows <paramref name="body"/> in a popup window placed by <paramref name="settings"/>; null when no
        /// position of the settings can be resolved.
        /// </summary>
        IPopupWindow ShowPopupWindow(object body, IPopupSettings settings);

        /// <summary>
        /// Hides the popup and gives its body back to where it came from.
        /// </summary>
        void PopDown(IPopupWindow window);
    }

    /// <summary>
    /// A popup window as the popup service and its managers see it.
    /// </summary>
    public interface IPopupWindow
    {
        /// <summary>What the popup shows.</summary>
        object Body { get; }

        /// <summary>A locked popup follows the main window when it moves.</summary>
        bool IsLocked { get; }

        /// <summary>True until the popup first opens, and again once it is closed.</summary>
        bool IsClosed { get; }

        void MoveBy(int horizontal, int vertical);
    }

    /// <summary>
    /// The size of a popup, in the units of its owner.
    /// </summary>
    public interface IPopupSize
    {
        int Width { get; }

        int Height { get; }
    }

    /// <summary>
    /// The control a popup is placed against.
    /// </summary>
    public interface IPopupParent
    {
        /// <summary>Its bounds on the screen; null while it is not shown.</summary>
        Rectangle? Bounds { get; }

        /// <summary>The working area of the screen it is on; null when it is on none.</summary>
        Rectangle? WorkingArea { get; }
    }

    /// <summary>
    /// One way to place a popup against its parent: the point of the parent (<see cref="ParentRelation"/>) and
    /// the point of the popup (<see cref="ChildRelation"/>) that meet, moved <see cref="Offset"/> away from the
    /// parent.
    /// </summary>
    public interface IPopupPosition
    {
        IPopupParent ParentControl { get; }

        PopupRelation ParentRelation { get; }

        PopupRelation ChildRelation { get; }

        /// <summary>The point that <see cref="PopupRelation.Inner"/> and <see cref="PopupRelation.Outside"/> use.</summary>
        PopupAlignment Alignment { get; }

        int Offset { get; }
    }

    /// <summary>
    /// How a popup looks, behaves and where it goes.
    /// </summary>
    public interface IPopupSettings
    {
        PopupIdentifiers PopupIdentifiers { get; }

        /// <summary>The places to try, in order: the first where the popup fits on the parent's screen is taken.</summary>
        IList<IPopupPosition> Positions { get; }

        string Title { get; }

        /// <summary>Whether <see cref="Title"/> is the key of a text rather than the text.</summary>
        bool TitleIsResourceId { get; }

        bool HasTitleBar { get; }

        bool CanResize { get; }

        bool CanClose { get; }

        /// <summary>Whether closing the popup also pops it down.</summary>
        bool ClosePopsDown { get; }

        bool CanPopOut { get; }

        bool CanMinimize { get; }

        bool CanMaximize { get; }

        bool CanGrab { get; }

        bool CanLock { get; }

        bool ShowInitiallyAsPoppedOut { get; }

        bool ActivateWhenShowing { get; }

        bool UseParentWidth { get; }

        /// <summary>Added to each position's offset.</summary>
        int OffsetFromParent { get; }

        Size? InitialSize { get; }

        double? MinimumWidth { get; }

        double? MinimumHeight { get; }

        bool ReduceWidthToFitScreen { get; }

        bool ReduceHeightToFitScreen { get; }

        bool KeepWindowRightAligned { get; }

        PopoutButtonHorizontalAlignmentEnum PopoutButtonHorizontalAlignment { get; }

        /// <summary>Whether closing asks the user first.</summary>
        bool AreYouSure { get; }

        string AreYouSureResourceId { get; }

        /// <summary>Whether the question is still to be asked (the user has not chosen not to see it again).</summary>
        bool AreYouSureDisplayAgain { get; }

        /// <summary>Run when the popup closes.</summary>
        ICommand CloseCommand { get; }
    }
}
