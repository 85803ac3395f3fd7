using System;

namespace Velbebex.Common.Types.Views
{
    /// <summary>
    /// Where a dragged view docks in a viewport.
    /// </summary>
    public enum DockPosition
    {
        None,
        Top,
        Left,
        Center,
        Right,
        Bottom,
    }

    /// <summary>
    /// The shape of the dock glyphs a viewport shows while a view is dragged over it.
    /// </summary>
    [Flags]
    public enum GlyphShape
    {
        None = 0,
        Center = 1,
        Circle = 2,
        HorizontalCentered = 4,
        FlippedVariant = 8,
    }
}
