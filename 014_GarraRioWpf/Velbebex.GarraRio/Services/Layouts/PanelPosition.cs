namespace Velbebex.Services.Layouts
{
    /// <summary>
    /// Where the options panels open: at the left or the right of the main window, docked beside the
    /// scope display, or in a floating dialog.
    /// </summary>
    public enum PanelPosition
    {
        Left,
        Right,
        Docked,
        FloatingDialog,
    }
}
