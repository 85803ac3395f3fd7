/*
 * Forwards each log message, with its trace level, to the shared tracer.
 */
using System.Diagnostics;

internal class Logger
{
	internal static void Log(System.Diagnostics.TraceLevel traceLevel, string explanation )
	{
		Velbebex.Common.Tracer.WriteLine(traceLevel, explanation);
	}
}
