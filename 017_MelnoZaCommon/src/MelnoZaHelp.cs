using System;
using System.Windows.Forms;

namespace MelnoZa.Common
{
    /// <summary>
    /// Static holder for the help file path and main form; Filename must be set before any ShowHelp
    /// call, or the empty default path is used.
    /// </summary>
    public static class MelnoZaHelp
    {
        #region PROPERTIES

        public static string Filename { set { _filename = value; } }
        public static Form MainForm { get { return _mainForm; } set { _mainForm = value; } }

        #endregion

        #region FIELDS

        private static string _filename = String.Empty;
        private static Form _mainForm;

        #endregion

        #region METHODS

        public static void ShowHelp(HelpNavigator command)
        {
            try
            {
                // Exceptions are swallowed so a missing or corrupt help file never crashes the
                // caller; the user just sees no help.
                Help.ShowHelp(MainForm, _filename, command);
            }
            catch (Exception)
            {
                // either the help file is missing or it is corrupt
            }
        }

        public static void ShowHelp(Control parent, string keyword)
        {
            try
            {
                Help.ShowHelp(parent, _filename, keyword);
            }
            catch (Exception)
            {
                // either the help file is missing or it is corrupt
            }
        }

        public static void ShowHelp(Control parent, HelpNavigator command, object parameter)
        {
            try
            {
                Help.ShowHelp(parent, _filename, command, parameter);
            }
            catch (Exception)
            {
                // either the help file is missing or it is corrupt
            }
        }

        /// <summary>
        /// To get around the issue with the webbrowser control jumping to subjects from hyperlinks, which in reality we
        /// don't need to jump anyway, we will remove all anchor html elements.
        /// </summary>
        /// <param name="html"></param>
        public static string RemoveAHrefs(string html)
        {
            // Starts as null, so an empty input returns null rather than an empty string.
            string ret = null;
            bool addchar = true;

            // Each kept character is appended to a string, making this quadratic in the page
            // length.
            for (int i = 0; i < html.Length; i++)
            {
                if (i < html.Length - 1)
                {
                    // Tags are only recognized from index 3 on and before the last character, so
                    // an anchor at the very start is never removed.
                    if (i >= 3)
                    {
                        // Only an anchor tag ("<a" followed by whitespace or '>') stops copying.
                        // Matching is case-insensitive, so "<A" is removed too.
                        if (html[i] == '<' && char.ToLowerInvariant(html[i + 1]) == 'a'
                            && (i + 2 >= html.Length || html[i + 2] == '>' || char.IsWhiteSpace(html[i + 2])))
                        {
                            addchar = false;
                        }
                        else if (!addchar && html[i - 1] == '>' && char.ToLowerInvariant(html[i - 2]) == 'a' && html[i - 3] == '/')
                        {
                            addchar = true;
                        }
                    }
                }
                if (addchar)
                    ret += html[i].ToString();
            }
            return ret;
        }

        /// <summary>
        /// NOTE: Does not handle case sensitive titles.
        /// </summary>
        /// <param name="html"></param>
        public static string GetPageTitle(string html)
        {
            // Returns null when there is no title.
            string ret = null;
            bool addchar = false;

            for (int i = 0; i < html.Length; i++)
            {
                if (i > 0)
                {
                    // Capture starts on the character after "<title>" and stops at the start of
                    // "</title>", so only the inner text is kept.
                    if (ReverseStringMatch("<title>", html, i - 1))
                        addchar = true;
                    else if (addchar && StringMatch("</title>", html, i))
                        addchar = false;

                    if (addchar)
                        ret += html[i].ToString();
                }
            }
            return ret;
        }

        private static bool StringMatch(string pattern, string data, int index)
        {
            int ikeep = 0;
            bool ret = false;
            // Requires at least one character past the pattern, so a match that ends exactly at
            // the end of the data is not found.
            if (data.Length - 1 - index >= pattern.Length)
            {
                foreach (char c in pattern)
                {
                    ret = data[index + ikeep++] == c;
                    if (!ret)
                        break;
                }
            }
            return ret;
        }

        private static bool ReverseStringMatch(string pattern, string data, int index)
        {
            int ikeep = 0;
            bool ret = false;
            // Index is the last character of the pattern, so this needs at least one character
            // before the pattern's start.
            if (index - pattern.Length >= 0)
            {
                for (int i = (pattern.Length - 1); i >= 0; i--)
                {
                    ret = data[index - ikeep++] == pattern[i];
                    if (!ret)
                        break;
                }
            }
            return ret;
        }
        #endregion
    }
 }
