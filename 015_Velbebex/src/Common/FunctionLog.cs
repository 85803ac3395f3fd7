using System;
using System.Diagnostics;

namespace Velbebex.Common
{
    /// <summary>
    /// Traces the entry to and exit from a driver function: create it in a using block around the
    /// call.
    /// </summary>
    public sealed class FunctionLog : IDisposable
    {
        private readonly string functionName;

        public FunctionLog(string functionName)
        {
            this.functionName = functionName;
            Tracer.WriteLine(TraceLevel.Verbose, $"Enter {functionName}");
        }

        public void Dispose()
        {
            Tracer.WriteLine(TraceLevel.Verbose, $"Exit {functionName}");
        }
    }
}
