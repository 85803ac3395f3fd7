using Velbebex.MVVM.Resources;

namespace GarraRio.Wpf.Measurements
{
    /// <summary>
    /// The texts the measurements' and maths channels' views show (x:Static in their XAML), from the program's strings.
    /// </summary>
    internal static class Strings
    {
        public static string Measurements_Logging_ChooseFile => Localizer.Text(nameof(Measurements_Logging_ChooseFile));

        public static string MathsChannels_New => Localizer.Text(nameof(MathsChannels_New));
    }
}
