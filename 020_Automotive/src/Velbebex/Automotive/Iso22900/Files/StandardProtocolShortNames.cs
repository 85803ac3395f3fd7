/*
 * Extension methods that look up a display text for the pin type and protocol short name enums in
 * the assembly's resources, using the name of the enum member as the key.
 */
using System.Globalization;
using System.Resources;

namespace Velbebex.Automotive.Iso22900.Files
{
    public static class StandardProtocolPinTypeShortNameExtensions
    {
        /// <summary>
        /// Uses CurrentCulture. ResourceManager falls back through parent cultures and returns null
        /// when no resource has this key. That happens, for example, for a value with no enum
        /// member, whose ToString gives a number.
        /// </summary>
        public static string ToLocalizedDescription(this StandardProtocolPinTypeShortName name)
        {
            return Properties.Resources.ResourceManager.GetString(name.ToString(), CultureInfo.CurrentCulture);
        }

        public static string ToLocalizedDescription(this StandardProtocolPinTypeShortName name, CultureInfo culture)
        {
            return Properties.Resources.ResourceManager.GetString(name.ToString(), culture);
        }
    }

    public static class StandardProtocolShortNameExtensions
    {
        public static string ToLocalizedDescription(this StandardProtocolShortName name)
        {
            return Properties.Resources.ResourceManager.GetString(name.ToString(), CultureInfo.CurrentCulture);
        }

        public static string ToLocalizedDescription(this StandardProtocolShortName name, CultureInfo culture)
        {
            return Properties.Resources.ResourceManager.GetString(name.ToString(), culture);
        }
    }
}
