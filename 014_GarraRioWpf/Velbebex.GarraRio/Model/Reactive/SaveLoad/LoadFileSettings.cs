namespace Velbebex.GarraRio.Reactive.SaveLoad
{
    /// <summary>
    /// How a file is to be loaded.
    /// </summary>
    public sealed class LoadFileSettings
    {
        private LoadFileSettings(string filePath, bool exceptionIsCritical, bool updateUserPaths)
        {
            FilePath = filePath;
            ExceptionIsCritical = exceptionIsCritical;
            UpdateUserPaths = updateUserPaths;
        }

        public string FilePath { get; }

        /// <summary>Whether a failed load is traced as an error (else as a warning).</summary>
        public bool ExceptionIsCritical { get; }

        /// <summary>Whether the file becomes the last file path and goes to the top of the recent files.</summary>
        public bool UpdateUserPaths { get; }

        public static LoadFileSettings CreateFromProgress(string filePath, bool exceptionIsCritical)
        {
            return new LoadFileSettings(filePath, exceptionIsCritical, false);
        }

        public static LoadFileSettings CreateFromProgressAndUserPaths(string filePath, bool exceptionIsCritical, bool updateUserPaths)
        {
            return new LoadFileSettings(filePath, exceptionIsCritical, updateUserPaths);
        }
    }
}
