using System.Windows.Input;

namespace Velbebex.Services.Converters
{
    /// <summary>
    /// The image of a command's button.
    /// </summary>
    public static class FeatureSwitchedImageResourceConverter
    {
        /// <summary>
        /// The image <paramref name="imageUri"/> while there is a command to show it for; null when
        /// there is none (the feature is switched off).
        /// </summary>
        public static object Convert(ICommand command, string imageUri) => command == null ? null : imageUri;
    }
}
