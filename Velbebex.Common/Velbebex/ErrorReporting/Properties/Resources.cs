/*
 * Exposes this assembly's localized error-reporting strings by key through one ResourceManager
 * created on first use.
 */
using System.Globalization;
using System.Resources;

namespace Velbebex.ErrorReporting.Properties
{
    /// <summary>The strings of Resources.resx beside this file.</summary>
    public class Resources
    {
        private static ResourceManager resourceMan;

        public static ResourceManager ResourceManager
        {
            get { return resourceMan ?? (resourceMan = new ResourceManager("Velbebex.ErrorReporting.Properties.Resources", typeof(Resources).Assembly)); }
        }

        /// <summary>
        /// Null means lookups follow the current UI culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        public static string ExceptionPrimaryDialog_click_here => ResourceManager.GetString("ExceptionPrimaryDialog_click_here", Culture);
    }
}
