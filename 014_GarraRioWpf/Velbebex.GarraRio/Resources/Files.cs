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

namespace GarraRio
{
    /// <summary>
    /// Keys of the texts of the tools panel's services.
    /// </summary>
    public static class ResourceServices
    {
        public const string WAVEFORM_MANAGER_TOOL_TITLE = "WAVEFORM_MANAGER_TOOL_TITLE";

        public const string WAVEFORM_LIBRARY_READER_TITLE = "WAVEFORM_LIBRARY_READER_TITLE";
    }
}

namespace GarraRio.Resources
{
    using Velbebex.MVVM.Resources;

    /// <summary>
    /// The couplings' labels (ScaledValue01 to 06: DC, DC 10 MΩ, AC, AC 10 MΩ, AC 20 %, DC 50 Ω).
    /// </summary>
    public static class Prefixes
    {
        public static class ScaledValue01 { public static string Text => Localizer.Text("Coupling_Dc"); }

        public static class ScaledValue02 { public static string Text => Localizer.Text("Coupling_DcTenMega"); }

        public static class ScaledValue03 { public static string Text => Localizer.Text("Coupling_Ac"); }

        public static class ScaledValue04 { public static string Text => Localizer.Text("Coupling_AcTenMega"); }

        public static class ScaledValue05 { public static string Text => Localizer.Text("Coupling_AcTwentyPercent"); }

        public static class ScaledValue06 { public static string Text => Localizer.Text("Coupling_DcFiftyOhms"); }
    }
}
