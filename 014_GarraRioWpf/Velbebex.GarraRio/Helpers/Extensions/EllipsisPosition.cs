namespace Velbebex.Helpers.Extensions.Ellipsis
{
    /// <summary>
    /// Where the ellipsis of a shortened text stands.
    /// </summary>
    public enum EllipsisPosition
    {
        TopLeft,
        MiddleCenter,
        BottomRight,
    }
}
