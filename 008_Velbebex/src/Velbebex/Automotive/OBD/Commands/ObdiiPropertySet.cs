namespace Velbebex.Automotive.OBD.Commands
{
    /// <summary>
    /// Enum value to differentiate the different classes of ObdiiPropertySet
    /// </summary>
    public enum ObdiiPropertySet
    {
        /// <summary>
        /// Values are unnumbered and follow declaration order, from ApplicationSettings = 0.
        /// </summary>
        ApplicationSettings,
        ImportAndExport,
        PddataFile
    }
}
