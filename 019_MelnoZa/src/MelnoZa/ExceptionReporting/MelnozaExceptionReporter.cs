/*
 * Used when no exceptions path is configured. Run lists the trace file, shows the crash dialog
 * modally, and restarts the application if the restart box stays checked.
 */
using System.Windows.Forms;
using Velbebex.Common;
using Velbebex.ErrorReporting;

namespace MelnoZa.ExceptionReporting
{
    public class MelnozaExceptionReporter : BaseExceptionReporter
    {
        private string _appName;
        private string _userAgent;

        public void Initialize(string appName, string userAgent)
        {
            this._appName = appName;
            this._userAgent = userAgent;
        }

        public override void Run()
        {
            // The check keeps repeated runs from adding the same key twice.
            if (!this.Files.ContainsKey(Tracer.TraceFileName))
                this.Files.Add(Tracer.TraceFileName, null);
            MelnozaExceptionPrimaryDialog dialog = new MelnozaExceptionPrimaryDialog(this, this._appName, this._userAgent);

            dialog.ShowDialog();

            if (dialog.RestartRequired)
                Application.Restart();
        }

        /// <summary>
        /// The dialog builds its report through this, because Run itself shows the dialog.
        /// </summary>
        public void RunBase()
        {
            base.Run();
        }
    }
}
