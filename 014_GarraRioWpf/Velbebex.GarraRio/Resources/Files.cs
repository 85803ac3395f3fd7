namespace Velbebex.Resources
{
    /// <summary>
    /// The texts of the file dialogs.
    /// </summary>
    public static class Files
    {
        public static string All_files___File => "All files";
    }

    /// <summary>
    /// The program's texts by key.
    /// </summary>
    public static class ResourceProvider
    {
        public static string GetResourceString(string key) => MVVM.IoC.VelbebexIoC.Default.Resolve<MVVM.Resources.Localizer>().GetString(key);
    }
}
