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
        PddataFile,
        All,

        // The names 016 uses for the same sets: a PID library exported and imported, and the
        // definition saved with recorded data.
        Library = ImportAndExport,
        Definition = ImportAndExport,
        PrimaryDefinition = PddataFile
    }
}
