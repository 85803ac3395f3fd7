using System.Collections.Generic;

namespace Velbebex.ErrorReporting
{
    /// <summary>
    /// The files that go into an error report: full path, and the name it gets inside the
    /// report (null for the file's own name).
    /// </summary>
    public class ReportFiles : Dictionary<string, string>
    {
        public void Add(string path)
        {
            Add(path, null);
        }
    }
}
