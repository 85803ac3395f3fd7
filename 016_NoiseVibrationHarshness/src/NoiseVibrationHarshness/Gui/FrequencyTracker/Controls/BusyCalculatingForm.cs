/*
 * Shows a marquee "busy" panel while calculation requests are pending, using a half-second delay
 * so that work which finishes in time never shows the panel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls;

public class BusyCalculatingForm : UserControl
{
	private readonly Timer _busyCheckTimer = new Timer();

	private Func<bool> _isRequestEmpty;

	private IContainer components;

	private ProgressBar _progressBar;

	private Label _label;

	/// <summary>
	/// This must run before UpdateBusyState, which calls the delegate; calling it again adds a
	/// second Tick handler.
	/// </summary>
	public void SetupTimer(Func<bool> isRequestEmpty)
	{
		_isRequestEmpty = isRequestEmpty;
		_busyCheckTimer.Interval = 500;
		_busyCheckTimer.Tick += delegate
		{
			_busyCheckTimer.Stop();
			Visible = !_isRequestEmpty();
			Invalidate(invalidateChildren: true);
		};
	}

	public BusyCalculatingForm()
	{
		InitializeComponent();
	}

	/// <summary>
	/// An empty queue hides the panel at once; otherwise the timer restarts, so the panel appears
	/// only if requests are still pending when it fires 500 ms later.
	/// </summary>
	internal void UpdateBusyState()
	{
		_busyCheckTimer.Stop();
		if (_isRequestEmpty())
		{
			Visible = false;
			Invalidate(invalidateChildren: true);
		}
		else
		{
			_busyCheckTimer.Start();
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(BusyCalculatingForm));
		_progressBar = new System.Windows.Forms.ProgressBar();
		_label = new System.Windows.Forms.Label();
		SuspendLayout();
		componentResourceManager.ApplyResources(_progressBar, "_progressBar");
		_progressBar.Name = "_progressBar";
		_progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
		componentResourceManager.ApplyResources(_label, "_label");
		_label.Name = "_label";
		componentResourceManager.ApplyResources(this, "$this");
		base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		base.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		base.Controls.Add(_label);
		base.Controls.Add(_progressBar);
		base.MaximumSize = new System.Drawing.Size(323, 118);
		base.MinimumSize = new System.Drawing.Size(323, 118);
		base.Name = "BusyCalcuatingForm";
		ResumeLayout(false);
		PerformLayout();
	}
}
