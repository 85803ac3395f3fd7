namespace ConverterSupport
{
    /// <summary>
    /// The program's name among the names services are resolved under.
    /// </summary>
    public static class ApplicationId
    {
        public const string GarraRio = "GarraRio";
    }

    /// <summary>
    /// The names of the main window's panels, under which its services are resolved.
    /// </summary>
    public static class PanelIds
    {
        public const string MainWindow = "MainWindow";
    }

    /// <summary>
    /// The names of the services each view resolves for itself.
    /// </summary>
    public static class PerScopeResourceKeys
    {
        public const string WpfMessageService = "WpfMessageService";

        public const string Synchronizer = "Synchronizer";
    }
}
