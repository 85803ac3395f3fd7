using System;

namespace Velbebex.ErrorReporting
{
    public interface IExceptionReporter
    {
        /// <summary>The files that go into the report.</summary>
        ReportFiles Files { get; }

        /// <summary>The exception being reported.</summary>
        Exception Exception { get; set; }

        /// <summary>Builds the report and hands it on.</summary>
        void Run();
    }
}
