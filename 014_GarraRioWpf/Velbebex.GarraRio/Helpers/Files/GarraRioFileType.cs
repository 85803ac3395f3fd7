namespace Velbebex.Helpers.Files
{
    /// <summary>
    /// The kinds of file GarraRio reads and writes; <see cref="CSV.FileExtensions"/> gives each its extension.
    /// </summary>
    public enum GarraRioFileType
    {
        /// <summary>No type, or an extension GarraRio does not know.</summary>
        NoType,

        /// <summary>A capture: the scope's settings and the buffers of its waveforms.</summary>
        Pssx,

        /// <summary>A scope setup: a .pssx header with no buffers, imported into the scope's settings.</summary>
        Pssettings,

        /// <summary>Waveforms exported as comma-separated values.</summary>
        Csv
    }
}
