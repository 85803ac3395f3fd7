using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace NorleFen.Resources
{
    /// <summary>
    /// The language the program's texts are shown in.
    /// </summary>
    public static class I18nManager
    {
        /// <summary>
        /// The prefix that names the language of a dialog's title and buttons, as "[en] ".
        /// </summary>
        public static string GetLanguageForTitleAndButtons()
        {
            return "[" + VelbebexIoC.Default.Resolve<Localizer>().Culture.TwoLetterISOLanguageName + "] ";
        }
    }
}
