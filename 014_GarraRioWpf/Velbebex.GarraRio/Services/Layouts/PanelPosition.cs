namespace Velbebex.Services.Layouts
{
    /// <summary>
    /// Where the options panels are shown.
    /// </summary>
    public enum PanelPosition
    {
        /// <summary>Docked at the main window's left side.</summary>
        Docked,

        /// <summary>In a dialog that floats over the main window.</summary>
        FloatingDialog,

        Left = Docked,
    }
}
