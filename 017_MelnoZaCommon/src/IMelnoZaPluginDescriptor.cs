using System.Collections.Generic;

namespace MelnoZa.Common
{
    public interface IMelnoZaPluginDescriptor
    {
        string Name { get; }
        string Title { get; }
        /// <summary>
        /// Extra files to attach to crash reports; the base lists none.
        /// </summary>
        IEnumerable<string> CrashReportFiles { get; }
        /// <summary>
        /// Appended to generated filenames; the base returns "_" followed by Name.
        /// </summary>
        string FilenameFragment { get; }
        /// <summary>
        /// Only needed for multi instance windows where we need to remember the settings that were active when a specific secondary window opened
        /// but not apply them to the other secondary window also opened at the same time.
        /// Returns a separate descriptor, so StartupParameters can be set on each copy
        /// independently.
        /// </summary>
        IMelnoZaPluginDescriptor Copy();
        CommandLineParser StartupParameters { get; set; }
        /// <summary>
        /// Each call should produce a new plugin bound to this descriptor.
        /// </summary>
        IMelnoZaPlugin CreatePlugIn();
    }
}
