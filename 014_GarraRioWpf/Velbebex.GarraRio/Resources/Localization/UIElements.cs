namespace Velbebex.Resources.Localization
{
    /// <summary>
    /// The names the dialogs resolve their services under (a name falls back to the service's registration).
    /// </summary>
    public static class UIElements
    {
        public const string SynchronizerKey = "Synchronizer";
    }
}
