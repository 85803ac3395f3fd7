using Velbebex.MVVM.Resources;

namespace GarraRio.Wpf.Properties
{
    /// <summary>
    /// The program's texts that the options panels name (their keys among the localizer's strings).
    /// </summary>
    internal static class Resources
    {
        public static string InstrumentsOptionsPanelTitle => Localizer.Text(nameof(InstrumentsOptionsPanelTitle));

        public static string MaskOptionsPanelTitle => Localizer.Text(nameof(MaskOptionsPanelTitle));
    }
}
