/*
 * Base plugin descriptor whose title is fixed at construction from a localized resource, with
 * DefaultTitle as the fallback. It also gives a name-based filename fragment, no crash report
 * files and settable startup parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.Common;

namespace MelnoZa.Common
{
    public abstract class MelnoZaPluginDescriptor : IMelnoZaPluginDescriptor
    {
        private readonly string _title;
        private CommandLineParser _commandLineParser;

        public abstract string Name { get; }

        protected abstract string DefaultTitle { get; }

        public abstract IMelnoZaPlugin CreatePlugIn();

        /// <summary>
        /// Name and DefaultTitle are read here, before a derived constructor body runs, so they
        /// must not depend on fields that constructor sets. For Name "Scope" the key is
        /// "Plugin_Scope_Title"; a null or empty lookup falls back to DefaultTitle.
        /// </summary>
        protected MelnoZaPluginDescriptor()
        {
            string altTitle = AppResources.GetString("Plugin_"+Name+"_Title", true, false);

            if (!String.IsNullOrEmpty(altTitle))
            {
                _title = altTitle;
            }
            else
            {
                _title = DefaultTitle;
            }
        }

        /// <summary>
        /// Base Implementation is to return "_" + Name
        /// </summary>
        public virtual string FilenameFragment
        {
            get
            {
                return "_" + Name;
            }
        }

        public string Title
        {
            get
            {
                return _title;
            }
        }

        public CommandLineParser StartupParameters
        {
          get { return _commandLineParser; }
          set { _commandLineParser = value; }
        }

        public virtual IEnumerable<string> CrashReportFiles
        {
            get
            {
                return Enumerable.Empty<string>();
            }
        }

        /// <summary>
        /// Returns this same object, so StartupParameters set on the result also change this
        /// descriptor unless a subclass overrides Copy.
        /// </summary>
        public virtual IMelnoZaPluginDescriptor Copy()
        {
            return this;
        }
    }
}
