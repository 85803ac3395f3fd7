/*
 * Installs a list of package executables one after another on a background thread while a fixed
 * dialog shows progress. The worker is started from the UI thread once the form is shown. It
 * reports a step index and status text back to the UI thread, and the completion handler logs any
 * exception that escaped and then closes the form. The log writer is called from both the worker
 * and the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

/// <summary>
/// Runs each update package in turn, showing which one is installing and how far the update has got,
/// and writes what happens to the update log. Closes itself when the last package has finished.
/// </summary>
public class InstallProgressForm : Form
{
	private readonly List<string> packages;
	private readonly UpdateLogWriter trace;
	private readonly Label statusLabel;
	private readonly ProgressBar progressBar;
	private readonly BackgroundWorker worker;

	public InstallProgressForm(List<string> packages, UpdateLogWriter trace)
	{
		this.packages = packages;
		this.trace = trace;

		Text = "Updating";
		FormBorderStyle = FormBorderStyle.FixedDialog;
		MaximizeBox = false;
		MinimizeBox = false;
		// With no control box the user cannot close the dialog; it closes only from the completion
		// handler.
		ControlBox = false;
		StartPosition = FormStartPosition.CenterScreen;
		ClientSize = new Size(400, 80);

		statusLabel = new Label { Location = new Point(12, 12), Size = new Size(376, 20), AutoEllipsis = true };
		// Progress values are package indexes, not percentages: with 3 packages the bar sees 0, 1,
		// 2 and finally 3, its maximum. With an empty list the maximum is still 1, so the single
		// final report of 0 leaves the bar empty.
		progressBar = new ProgressBar { Location = new Point(12, 40), Size = new Size(376, 23), Minimum = 0, Maximum = Math.Max(packages.Count, 1) };
		Controls.Add(statusLabel);
		Controls.Add(progressBar);

		worker = new BackgroundWorker { WorkerReportsProgress = true };
		worker.DoWork += InstallPackages;
		worker.ProgressChanged += (s, e) => {
			progressBar.Value = e.ProgressPercentage;
			if (e.UserState != null)
				statusLabel.Text = (string)e.UserState;
		};
		worker.RunWorkerCompleted += (s, e) => {
			// An exception thrown outside the per-package handling ends the loop early and arrives
			// here as e.Error. The form closes either way.
			if (e.Error != null)
				trace.WriteLogLine(e.Error.ToString());
			Close();
		};
	}

	protected override void OnShown(EventArgs e)
	{
		base.OnShown(e);
		// Starting here, on the UI thread, means the dialog is already on screen and the progress
		// and completion handlers are raised on the UI thread.
		worker.RunWorkerAsync();
	}

	private void InstallPackages(object sender, DoWorkEventArgs e)
	{
		for (int i = 0; i < packages.Count; i++) {
			// Surrounding double quotes are trimmed so quoted paths work. Each package runs with
			// its own folder as the working directory.
			string package = packages[i].Trim('"');
			worker.ReportProgress(i, string.Format("Installing {0} of {1}: {2}", i + 1, packages.Count, Path.GetFileName(package)));
			trace.WriteLogLine("Installing " + package);
			try {
				ProcessStartInfo info = new ProcessStartInfo();
				info.FileName = package;
				info.WorkingDirectory = Path.GetDirectoryName(Path.GetFullPath(package));
				info.UseShellExecute = false;
				// Each package runs to completion before the next one starts. A package that fails
				// to start is logged and the loop moves on to the next.
				using (Process process = Process.Start(info)) {
					process.WaitForExit();
					trace.WriteLogLine(string.Format("Installed {0}, exit code {1}", package, process.ExitCode));
				}
			} catch (Exception ex) {
				trace.WriteLogLine("Failed to install " + package + ": " + ex);
			}
		}
		worker.ReportProgress(packages.Count, "Update complete");
	}
}
