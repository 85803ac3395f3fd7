/*
 * Runs the updater. It reads /update, /restart and /elevate arguments and logs them, then either
 * relaunches itself elevated or shows the install progress form. Finally it starts the restart
 * program, if one was given. Every step is logged to one UpdateLogWriter, which is closed when
 * Main returns. The elevated copy receives only the /update arguments, so it shows the form
 * itself, and the restart is done by this unelevated process once that copy exits.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Reflection;
using System.Collections.Generic;
using System.Threading;

static class UpdaterProgram
{
	/// <summary>
	/// The main entry point for the application.
	/// </summary>
	[STAThread]
	static void Main(string[] args)
	{
		using (UpdateLogWriter trace = new UpdateLogWriter()) {
			List<string> updaters = new List<string>();
			string restart = string.Empty;
			bool elevateUAC = false;
			try {
				trace.WriteLogLine("Args: ");
				foreach (string arg in args) {
					trace.WriteLogLine("    " + arg);
					if (arg.StartsWith("/update")) {
						// The text after the switch becomes the path, so "/updateC:\a.exe" gives
						// "C:\a.exe". A bare "/update" leaves no piece to take, and the resulting
						// exception is caught and logged by the outer handler. A later /restart
						// replaces an earlier one.
						updaters.Add(arg.Split(new string[] { "/update" }, StringSplitOptions.RemoveEmptyEntries)[0]);
					}
					if (arg.StartsWith("/restart")) {
						restart = arg.Split(new string[] { "/restart" }, StringSplitOptions.RemoveEmptyEntries)[0];
					}
					// Contains rather than StartsWith, so "/elevate" anywhere inside an argument
					// turns elevation on.
					if (arg.Contains("/elevate")) {
						elevateUAC = true;
					}
				}
				if (elevateUAC) {
					trace.WriteLogLine("Elevating");

					// The restart runs only when the elevated copy actually started and then
					// exited. If the prompt is declined, the updater just closes.
					if (LaunchElevate(updaters, trace)) {
						Restarting(restart, trace);
					}

					trace.WriteLogLine("Closing");
					return;
				}
				try {
					trace.WriteLogLine("Showing UI");
					Application.EnableVisualStyles();
					Application.SetCompatibleTextRenderingDefault(false);
					Application.Run(new InstallProgressForm(updaters, trace));
				} finally {
					// Runs in a finally block, so the restart happens even if the form throws.
					// That exception then reaches the outer handler.
					Restarting(restart, trace);
				}
				trace.WriteLogLine("Closing");
			} catch (Exception ex) {
				trace.WriteLogLine(ex.ToString());
			}
		}
	}


	private static bool LaunchElevate(IEnumerable<string> updaters, UpdateLogWriter trace)
	{
		string manyUpdaters = string.Empty;
		foreach (string updater in updaters) {
			// Quotes are removed from each path, and the path is then wrapped in new quotes. Paths
			// containing spaces therefore reach the elevated copy as single /update arguments in
			// the form that Main parses.
			manyUpdaters += string.Format("/update\"{0}\" ", updater.Replace("\"", string.Empty));
		}

		ProcessStartInfo startInfo = new ProcessStartInfo();
		startInfo.FileName = Assembly.GetEntryAssembly().Location;
		startInfo.UseShellExecute = true;
		// With shell execute, the "runas" verb asks Windows for elevation. If the user declines,
		// Process.Start throws and the catch returns false.
		startInfo.Verb = "runas";
		startInfo.Arguments = manyUpdaters;

		// Named system-wide manual-reset events: Passed is set when the launch succeeds and Failed
		// when it throws. Either one stays set until it is reset.
		EventWaitHandle handleError = new EventWaitHandle(false, EventResetMode.ManualReset, "Global\\ Velbebex.Updater.UAC.Failed");
		EventWaitHandle handlePass = new EventWaitHandle(false, EventResetMode.ManualReset, "Global\\ Velbebex.Updater.UAC.Passed");
		try {
			Process process = Process.Start(startInfo);
			trace.WriteLogLine("UAC Allowed");
			handlePass.Set();
			// Blocks until the elevated copy finishes, so any restart comes after the install is
			// done.
			process.WaitForExit();
			trace.WriteLogLine("Process Exited");
			return true;
		} catch (Exception ex) {
			trace.WriteLogLine(ex.ToString());
			handleError.Set();
			return false;
		}
	}

	private static void Restarting(string restart, UpdateLogWriter trace)
	{
		if (string.IsNullOrEmpty(restart))
			return;

		trace.WriteLogLine("Restarting@" + restart);
		ProcessStartInfo info = new ProcessStartInfo();
		info.FileName = restart;
		// Without shell execute, the restart value must name an executable file directly.
		info.UseShellExecute = false;
		Process.Start(info);
	}
}
