using System;

namespace Velbebex.Services.PopupService
{
    /// <summary>
    /// A point of a rectangle (the parent's or the popup's) where parent and popup meet.
    /// </summary>
    public enum PopupRelation
    {
        /// <summary>
        /// On the parent: the popup goes on the side of the parent that its own relation names, touching it from
        /// outside. On the popup: the point across from the parent's.
        /// </summary>
        None,
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,

        /// <summary>The position's alignment point, on the parent and the popup alike: the popup lies inside.</summary>
        Inner,

        /// <summary>The position's alignment point on the parent, the point across from it on the popup: the popup lies outside.</summary>
        Outside,

        TopCenter = Top,
        MiddleTop = Top,
        BottomCenter = Bottom,
        MiddleBottom = Bottom,
        TopRightCorner = TopRight,
        BottomRightCorner = BottomRight,
        UseTopRight = TopRight,
        Fixed = Inner,
        Relative = Outside,

        /// <summary>On the parent: its right side, so the popup is beside it rather than over it.</summary>
        OppositeTarget = Right,

        /// <summary>On the popup: its left side, against the parent's <see cref="OppositeTarget"/>.</summary>
        ChildByTarget = Left,
    }

    /// <summary>
    /// The point of a rectangle that <see cref="PopupRelation.Inner"/> and <see cref="PopupRelation.Outside"/>
    /// use; a direction left out is the middle, and no flag at all is the middle of the bottom.
    /// </summary>
    [Flags]
    public enum PopupAlignment
    {
        None = 0,
        Left = 1,
        CenterX = 2,
        Right = 4,
        Top = 8,
        CenterY = 16,
        Bottom = 32,
        BottomLeft = Bottom | Left,
    }

    /// <summary>
    /// The alignments under the name some callers give them.
    /// </summary>
    public static class PopupPositionOptions
    {
        public const PopupAlignment Bottom = PopupAlignment.Bottom;

        public const PopupAlignment CenterX = PopupAlignment.CenterX;
    }

    /// <inheritdoc />
    public class PopupPosition : IPopupPosition
    {
        public PopupPosition(IPopupParent parent, PopupAlignment alignment)
        {
            ParentControl = parent;
            Alignment = alignment;
        }

        /// <param name="centred">True for the parent's centre, false for no alignment (as 0).</param>
        public PopupPosition(IPopupParent parent, bool centred)
            : this(parent, centred ? PopupAlignment.CenterX | PopupAlignment.CenterY : PopupAlignment.None)
        {
        }

        public IPopupParent ParentControl { get; }

        public PopupRelation ParentRelation { get; set; }

        public PopupRelation ChildRelation { get; set; }

        public PopupAlignment Alignment { get; }

        public int Offset { get; set; }
    }

    /// <summary>
    /// Thrown when no position of a popup's settings can be resolved (no position, or no parent shown).
    /// </summary>
    public class PositionNotResolvable : Exception
    {
        public PositionNotResolvable()
            : base("None of the popup's positions can be resolved: its parent is not shown.")
        {
        }
    }

    /// <summary>
    /// Which popup a window is; shown in its title and used to find it.
    /// </summary>
    public enum PopupIdentifiers
    {
        None,
    }

    /// <summary>
    /// Where a managed popup is: closed, popped in (placed against its parent, gone when it loses the focus),
    /// popped out (a window of its own that stays), or docked.
    /// </summary>
    public enum PopupStates
    {
        Closed,
        PoppedIn,
        PoppedOut,
        DockedLeft,
        DockedRight,
    }

    /// <summary>
    /// The side of a popup container the pop-out button sits on.
    /// </summary>
    public enum PopoutButtonHorizontalAlignmentEnum
    {
        Left,
        Right,
    }

    /// <summary>
    /// The names the popup service is resolved under.
    /// </summary>
    public static class PopupServiceTypeKeys
    {
        public const string PopupService = "PopupService";
    }
}
