/*
 * Writes one trace line before the trace file is opened and one after, then checks that both reach
 * the XML file. Lines written before OpenTracer are kept and written once the file is open. The
 * file holds E2ETraceEvent records, the element of the System.Diagnostics XML trace format.
 */
using System.Diagnostics;
using System.IO;
using Velbebex.Common.Preferences;
using Xunit;

namespace Velbebex.Common.Tests
{
    public class TracerTests
    {
        [Fact]
        public void LinesWrittenBeforeAndAfterOpeningReachTheXmlTraceFile()
        {
            var folder = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid().ToString("N"));
            Tracer.WriteLine(TraceLevel.Info, "written before the trace file is open");

            Tracer.OpenTracer(ApplicationPaths.CreateLocalUserFile("trace.xml", folder));
            // The filter text is written to the file along with the message.
            Tracer.WriteLine(TraceLevel.Warning, "written after", true, filter: "Environment");
            // Closing the listener flushes the file before it is read.
            Tracer.TraceListener.Close();

            var text = File.ReadAllText(Path.Combine(folder, "trace.xml"));
            Assert.Equal(Path.Combine(folder, "trace.xml"), Tracer.TraceFileName);
            Assert.Contains("written before the trace file is open", text);
            Assert.Contains("written after", text);
            Assert.Contains("Environment", text);
            Assert.Contains("<E2ETraceEvent", text);
        }
    }
}
