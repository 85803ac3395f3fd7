using MelnoZa.Common.ErrorMessageHandling;
using System.Collections.Generic;

namespace MelnoZa.Common
{
	public interface IMelnoZaPluginDescriptor
	{
		string Name { get; }

		string FilenameFragment { get; }

		string Title { get; }

		CommandLineParser StartupParameters { get; set; }
		IEnumerable<string> CrashReportFiles { get; }

		IMelnoZaPlugin CreatePlugIn();

		/// <summary>
		/// Returns a separate descriptor, so StartupParameters can be set on each copy
		/// independently.
		/// </summary>
		IMelnoZaPluginDescriptor Copy();
	}
}
