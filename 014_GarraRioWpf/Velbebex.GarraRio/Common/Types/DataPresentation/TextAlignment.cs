namespace Velbebex.Common.Types.DataPresentation
{
    /// <summary>
    /// How a table cell's text is aligned.
    /// </summary>
    public enum TextAlignment
    {
        Left,
        Center,
        Right,
    }
}
