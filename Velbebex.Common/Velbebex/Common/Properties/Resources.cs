/*
 * Exposes localized strings looked up by key through one ResourceManager, built on first use over
 * this assembly's embedded resources and reused after that.
 */
using System.Globalization;
using System.Resources;

namespace Velbebex.Common.Properties
{
    /// <summary>The strings of Resources.resx beside this file.</summary>
    public class Resources
    {
        private static ResourceManager resourceMan;

        public static ResourceManager ResourceManager
        {
            get { return resourceMan ?? (resourceMan = new ResourceManager("Velbebex.Common.Properties.Resources", typeof(Resources).Assembly)); }
        }

        /// <summary>
        /// Null, the default, makes every lookup use the current UI culture; setting it changes the
        /// language of every property below.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        public static string CommonTerms_Error => ResourceManager.GetString("CommonTerms_Error", Culture);

        public static string FileFilter_Zip => ResourceManager.GetString("FileFilter_Zip", Culture);

        public static string Support_Email_Address => ResourceManager.GetString("Support_Email_Address", Culture);
    }
}
