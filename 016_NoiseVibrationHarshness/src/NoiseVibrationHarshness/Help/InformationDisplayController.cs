/*
 * Opens the compiled HTML help file, either at its start page or at a topic picked for belt-driven
 * pulleys or for a given vibration. The static constructor resolves the file path once. When no
 * file exists at that path, the field stays null and every display method returns without showing
 * anything.
 */
using NoiseVibrationHarshness.Vibrations;
using System;
using System.IO;
using System.Windows.Forms;
using MelnoZa.Common;

namespace NoiseVibrationHarshness.Help
{
    public static class InformationDisplayController
    {
        private static readonly FileInfo m_helpFile;

        #region CHM help File methods
        static InformationDisplayController()
        {
		  // Passes a file name pattern with a {0} placeholder and a fallback name; the path that
		  // comes back is then checked for existence.
		  var filePath = HelpFiles.GetHelpFilePath("nvhhelp.{0}.chm", "nvhhelp.en.chm");

            if (!File.Exists(filePath))
                return;

            m_helpFile = new FileInfo(filePath);
        }

        /// <summary>
        /// Shows the help for pulleys
        /// </summary>
        /// <param name="control">The control.</param>
        public static void ShowGenericPulleyHelp(Control control)
        {
            LoadHelpFile(control, PulleyVibration.GetGeneralBeltDrivenHelp());
        }

        /// <summary>
        /// Shows the help file for given vibration.
        /// </summary>
        /// <param name="control">Control pressed show help</param>
        /// <param name="vibration">Helps display.</param>
        public static void LoadHelpFileForGivenVibration(Control control, Vibration vibration)
        {
            var linkTo = vibration?.GetHelpLink();
            // A null vibration, or one with a null or empty link, falls back to the general causes
            // topic, so a topic is always passed on.
            var link = !String.IsNullOrEmpty(linkTo) ? linkTo : "5-0-causes-of-vehiclular-nvh.html";
            LoadHelpFile(control, link);
        }

        public static void LoadHelpFile(Control control)
        {
            if (m_helpFile == null)
                return;
            System.Windows.Forms.Help.ShowHelp(control, m_helpFile.FullName);
        }

        public static void LoadHelpFile(Control control, string helpLink)
        {
            if (m_helpFile == null)
                return;
            System.Windows.Forms.Help.ShowHelp(control, m_helpFile.FullName, helpLink);
        }

        #endregion
    }
}
