/*
 * Describes the menu plugin to the loader. It supplies the plugin's name and its title from the
 * resources, and it builds a MenuPlugin bound to this descriptor.
 */
using System.Collections.Generic;
using System.Linq;
using Velbebex.Devices;
using Velbebex.Common;
using MelnoZa.Properties;
using MelnoZa.Common;

namespace MelnoZa
{
    public class MenuPluginDescriptor : IMelnoZaPluginDescriptor
    {
        private CommandLineParser startupParameters;

        public string Name
        {
            get
            {
                // Gives "MenuPlugin", the string that PluginLoader matches by name.
                return typeof(MenuPlugin).Name;
            }
        }

        /// <summary>
        /// Gives "_MenuPlugin".
        /// </summary>
        public string FilenameFragment { get { return "_" + Name; } }

        public virtual IEnumerable<string> CrashReportFiles
        {
            get
            {
                return Enumerable.Empty<string>();
            }
        }
        public CommandLineParser StartupParameters
        {
            get { return this.startupParameters; }
            set { this.startupParameters = value; }
        }

        public string Title
        {
            get { return Resources.MenuPlugin_Description; }
        }

        public IMelnoZaPlugin CreatePlugIn()
        {
            // Passes itself so that the new plugin keeps a reference to its descriptor.
            return new MenuPlugin(this);
        }

        public IMelnoZaPluginDescriptor Copy()
        {
            return null;
        }
    }
}
