using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Velbebex.ErrorReporting
{
    /// <summary>
    /// Writes each report as a zip into a folder, showing no dialog unless asked to say where
    /// the report went.
    /// </summary>
    public class DefaultExceptionReporter : BaseExceptionReporter
    {
        private readonly string _folder;
        private readonly bool _showMessage;
        private readonly string _applicationName;

        /// <param name="folder">Folder the reports are written to; created when missing.</param>
        /// <param name="showMessage">Tell the user where the report was written.</param>
        /// <param name="applicationName">Start of the report's file name; the entry assembly's name when null.</param>
        public DefaultExceptionReporter(string folder, bool showMessage, string applicationName)
        {
            _folder = folder;
            _showMessage = showMessage;
            _applicationName = applicationName ?? Assembly.GetEntryAssembly()?.GetName().Name ?? "Application";
        }

        /// <summary>The file the last report was written to.</summary>
        public string ReportFileName { get; private set; }

        public override void Run()
        {
            base.Run();
            Directory.CreateDirectory(_folder);
            ReportFileName = Path.Combine(_folder, string.Format("{0}_{1:yyyy-MM-dd_HHmmss-fff}.zip", _applicationName, DateTime.Now));
            File.WriteAllBytes(ReportFileName, OutputFile.ToArray());
            if (_showMessage)
                MessageBox.Show("An error report was written to " + ReportFileName, _applicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
