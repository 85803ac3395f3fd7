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

namespace Velbebex.Resources
{
    /// <summary>
    /// Keys of the program's texts that the views show.
    /// </summary>
    public static class ResourceIds
    {
        /// <summary>
        /// The help text shown until a control gives its own.
        /// </summary>
        public const string ExMsgToDo = "ExMsgToDo";
    }
}

namespace GarraRio.Resources
{
    /// <summary>
    /// Keys of texts that several views share.
    /// </summary>
    public static class CommonResourceIds
    {
        public const string LinkGoToHelp = "LinkGoToHelp";
    }
}
