/*
 * A toolbar control for choosing the engine's cylinder count and starting or stopping capture,
 * which also shows capture state, RPM, signal quality and a message. The cylinder count lives in
 * the static CylinderCount, backed by Persistence, so every instance shares it. Cylinder clicks
 * change the count and raise OnOptionChangeEvent, while the host pushes state back through the
 * write-only properties and the update methods. Start, setup, play and message-label clicks are
 * forwarded as events.
 */
using CylinderBalance.Properties;
using MelnoZa.Common;
using MelnoZa.Common.Controls;
using IgnitionAnalyser.Controls;
using Velbebex;
using Velbebex.Common;
using Velbebex.Devices;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace CylinderBalance
{
	public class CylinderSelector : UserControl
	{
		/// <summary>
		/// Captured from buttonCylinder4 after the designer has run, and restored on every cylinder
		/// button that is not the current count.
		/// </summary>
		private readonly Color defaultBackColor;

		private readonly Color selectedBackColor;

		private readonly ToolTip toolTip;

		private IContainer components;

		private FlowLayoutPanel flowLayoutPanel1;

		private Button buttonStartStop;

		private Button buttonCylinder3;

		private Button buttonCylinder4;

		private Button buttonCylinder5;

		private Button buttonCylinder6;

		private Button buttonCylinder8;

		private Button buttonCylinder10;

		private Button buttonCylinder12;

		private Button buttonAnalyse;

		private Button buttonPlay;

		private SelectFiringOrder selectFiringOrder1;

		private Button buttonSetup;

		private RpmMeter rpMmeter1;

		private CapturingNotification capturingNotification;

		private Controls.SignalQualityMeterControl signalQualityMeterControl1;

		private Label labelBatteryResult;

		public event OnOptionChangeDelegate StartClicked;

		public event OnOptionChangeDelegate OnOptionChangeEvent;

		public event EventHandler SetupButtonClicked;

		public event EventHandler PlayBackClick;

		public event EventHandler LabelBatteryResultClick;

		public static int CylinderCount
		{
			get
			{
				return Persistence.CylinderCount;
			}
			set
			{
				Persistence.CylinderCount = value;
			}
		}

		[Browsable(true)]
		[Category("Appearance")]
		[DefaultValue(false)]
		[Description("")]
		public bool HideNonCylinderButtons
		{
			get
			{
				return !buttonStartStop.Visible;
			}
			set
			{
				buttonStartStop.Visible = !value;
				selectFiringOrder1.Visible = false;
				buttonSetup.Visible = !value;
				buttonPlay.Visible = !value;
				capturingNotification.Visible = !value;
				rpMmeter1.Visible = !value;
				signalQualityMeterControl1.Visible = !value;
				labelBatteryResult.Visible = !value;
			}
		}

		public bool SetPlayButtonVisibility
		{
			set
			{
				buttonPlay.Visible = value;
			}
		}

		public string SetPlayButtonText
		{
			set
			{
				buttonPlay.Text = value;
			}
		}

		public double SignalQualityMeter
		{
			set
			{
				this.signalQualityMeterControl1.Value = value;
			}
		}

		public int RPMValue
		{
			set
			{
				// Values outside 0 to 8000 are passed to the meter as -1, so 9000 or -5 both
				// become -1.
				rpMmeter1.Rpm = ((value < 0 || value > 8000) ? (-1) : value);
			}
		}

		public SelectFiringOrder FiringOrder
		{
			get
			{
				// Each read resizes the selector to 13 pixels per cylinder (6 cylinders give 78
				// px), replacing the designer's width of 60.
				selectFiringOrder1.Width = selectFiringOrder1.CylinderCount * 13;
				return this.selectFiringOrder1;
			}
		}

		public string Message
		{
			set
			{
				labelBatteryResult.Text = value;
				// Any non-empty text switches the notification into error display; null or empty
				// text switches it back.
				capturingNotification.ShowError = !string.IsNullOrEmpty(labelBatteryResult.Text);
			}
		}

		public CylinderSelector()
		{
			this.InitializeComponent();
			// Must follow InitializeComponent, because the button does not exist before that call.
			this.defaultBackColor = this.buttonCylinder4.BackColor;
			this.selectedBackColor = Color.Gray;
			this.toolTip = new ToolTip();
			this.toolTip.SetToolTip(this.buttonCylinder3, string.Format(Resources.MessagePartCylinderCountTo, "3"));
			this.toolTip.SetToolTip(this.buttonCylinder4, string.Format(Resources.MessagePartCylinderCountTo, "4"));
			this.toolTip.SetToolTip(this.buttonCylinder5, string.Format(Resources.MessagePartCylinderCountTo, "5"));
			this.toolTip.SetToolTip(this.buttonCylinder6, string.Format(Resources.MessagePartCylinderCountTo, "6"));
			this.toolTip.SetToolTip(this.buttonCylinder8, string.Format(Resources.MessagePartCylinderCountTo, "8"));
			this.toolTip.SetToolTip(this.buttonCylinder10, string.Format(Resources.MessagePartCylinderCountTo, "10"));
			this.toolTip.SetToolTip(this.buttonCylinder12, string.Format(Resources.MessagePartCylinderCountTo, "12"));
			this.toolTip.SetToolTip(this.buttonStartStop, Resources.MessagePressToStart);
			this.selectFiringOrder1.Visible = false;
		}

		/// <summary>
		/// Any value of 3 or more is stored, not just the counts that have buttons. A value of 7 is
		/// saved and raises the event, but then leaves no button highlighted. Unlike the click
		/// handlers, this method raises the event even when the count is unchanged, and it
		/// refreshes the highlight itself.
		/// </summary>
		public void SetCylinder(int value)
		{
			if (value >= 3)
			{
				CylinderCount = value;
				this.RaiseOptionChange();
				this.ButtonCylCntUpdate();
			}
			else
			{
				Tracer.WriteLine(TraceLevel.Info, "Invalid Cylinder Count Selected", true);
			}
		}

		public void ButtonCylCntUpdate()
		{
			Tracer.WriteLine(TraceLevel.Info, "CylinderBalance.buttonCylCnt_Update()", true);
			// The button matching the current count is drawn flat and gray, and all the others are
			// restored to standard style and their default colour.
			this.buttonCylinder3.FlatStyle = ((CylinderCount == 3) ? FlatStyle.Flat : FlatStyle.Standard);
			this.buttonCylinder3.BackColor = ((CylinderCount == 3) ? this.selectedBackColor : this.defaultBackColor);
			this.buttonCylinder4.FlatStyle = ((CylinderCount == 4) ? FlatStyle.Flat : FlatStyle.Standard);
			this.buttonCylinder4.BackColor = ((CylinderCount == 4) ? this.selectedBackColor : this.defaultBackColor);
			this.buttonCylinder5.FlatStyle = ((CylinderCount == 5) ? FlatStyle.Flat : FlatStyle.Standard);
			this.buttonCylinder5.BackColor = ((CylinderCount == 5) ? this.selectedBackColor : this.defaultBackColor);
			this.buttonCylinder6.FlatStyle = ((CylinderCount == 6) ? FlatStyle.Flat : FlatStyle.Standard);
			this.buttonCylinder6.BackColor = ((CylinderCount == 6) ? this.selectedBackColor : this.defaultBackColor);
			this.buttonCylinder8.FlatStyle = ((CylinderCount == 8) ? FlatStyle.Flat : FlatStyle.Standard);
			this.buttonCylinder8.BackColor = ((CylinderCount == 8) ? this.selectedBackColor : this.defaultBackColor);
			this.buttonCylinder10.FlatStyle = ((CylinderCount == 10) ? FlatStyle.Flat : FlatStyle.Standard);
			this.buttonCylinder10.BackColor = ((CylinderCount == 10) ? this.selectedBackColor : this.defaultBackColor);
			this.buttonCylinder12.FlatStyle = ((CylinderCount == 12) ? FlatStyle.Flat : FlatStyle.Standard);
			this.buttonCylinder12.BackColor = ((CylinderCount == 12) ? this.selectedBackColor : this.defaultBackColor);
		}

		public void ButtonStartStopUpdate(CylinderBalance.Modes mode, IConverter converter)
		{
			// The caption reads Start only in Idle mode, and the button is enabled only while a
			// converter is present.
			this.buttonStartStop.Text = ((mode == CylinderBalance.Modes.Idle) ? Resources.CaptionStart : Resources.CaptionStop);
			this.buttonStartStop.Enabled = (converter != null);
		}

		/// <summary>
		/// The setup button stays disabled from this call until CaptureNotificationStop.
		/// </summary>
		public void CaptureNotificationStart()
		{
			this.capturingNotification.Start();
			this.SetSetupButtonEnabled(false);
		}

		public void CaptureNotificationStop()
		{
			this.capturingNotification.Stop();
			this.SetSetupButtonEnabled(true);
		}

		/// <summary>
		/// The event is raised with null arguments, so handlers must not read args.
		/// </summary>
		private void RaiseOptionChange()
		{
			if (this.OnOptionChangeEvent != null)
			{
				this.OnOptionChangeEvent(this, null);
			}
		}

		private void buttonStartStop_Click(object sender, EventArgs e)
		{
			if (this.StartClicked != null)
			{
				this.StartClicked(this, null);
			}
		}

		private void buttonCylinder3_Click(object sender, EventArgs e)
		{
			Tracer.WriteLine(TraceLevel.Info, "CylinderBalance.buttonCylCnt3_Click()", true);
			// Clicking the button that is already selected raises nothing. None of these handlers
			// updates the highlight, which happens only through ButtonCylCntUpdate.
			if (CylinderSelector.CylinderCount != 3)
			{
				CylinderSelector.CylinderCount = 3;
				this.RaiseOptionChange();
			}
		}

		private void buttonCylinder4_Click(object sender, EventArgs e)
		{
			Tracer.WriteLine(TraceLevel.Info, "CylinderBalance.buttonCylCnt4_Click()", true);
			if (CylinderSelector.CylinderCount != 4)
			{
				CylinderSelector.CylinderCount = 4;
				this.RaiseOptionChange();
			}
		}

		private void buttonCylinder5_Click(object sender, EventArgs e)
		{
			Tracer.WriteLine(TraceLevel.Info, "CylinderBalance.buttonCylCnt5_Click()", true);
			if (CylinderSelector.CylinderCount != 5)
			{
				CylinderSelector.CylinderCount = 5;
				this.RaiseOptionChange();
			}
		}

		private void buttonCylinder6_Click(object sender, EventArgs e)
		{
			Tracer.WriteLine(TraceLevel.Info, "CylinderBalance.buttonCylCnt6_Click()", true);
			if (CylinderSelector.CylinderCount != 6)
			{
				CylinderSelector.CylinderCount = 6;
				this.RaiseOptionChange();
			}
		}

		private void buttonCylinder8_Click(object sender, EventArgs e)
		{
			Tracer.WriteLine(TraceLevel.Info, "CylinderBalance.buttonCylCnt8_Click()", true);
			if (CylinderSelector.CylinderCount != 8)
			{
				CylinderSelector.CylinderCount = 8;
				this.RaiseOptionChange();
			}
		}

		private void buttonCylinder10_Click(object sender, EventArgs e)
		{
			Tracer.WriteLine(TraceLevel.Info, "CylinderBalance.buttonCylCnt10_Click()", true);
			if (CylinderSelector.CylinderCount != 10)
			{
				CylinderSelector.CylinderCount = 10;
				this.RaiseOptionChange();
			}
		}

		private void buttonCylinder12_Click(object sender, EventArgs e)
		{
			Tracer.WriteLine(TraceLevel.Info, "CylinderBalance.buttonCylCnt12_Click()", true);
			if (CylinderSelector.CylinderCount != 12)
			{
				CylinderSelector.CylinderCount = 12;
				this.RaiseOptionChange();
			}
		}

		private void buttonAnalyse_Click(object sender, EventArgs e)
		{
			// Raises the option change whatever the current count is.
			this.RaiseOptionChange();
		}

		private void buttonSetup_Click(object sender, EventArgs e)
		{
			if (this.SetupButtonClicked != null)
			{
				// Passes the button as sender, not this control.
				this.SetupButtonClicked(sender, e);
			}
		}

		private void buttonPlay_Click(object sender, EventArgs e)
		{
			if (this.PlayBackClick != null)
			{
				this.PlayBackClick(sender, e);
			}
		}

		private void SetSetupButtonEnabled(bool enabled)
		{
			buttonSetup.Enabled = enabled;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Controls are added to the flow panel in display order, and most layout and text come
		/// from the resource file.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CylinderSelector));
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this.buttonStartStop = new System.Windows.Forms.Button();
			this.buttonCylinder3 = new System.Windows.Forms.Button();
			this.buttonCylinder4 = new System.Windows.Forms.Button();
			this.buttonCylinder5 = new System.Windows.Forms.Button();
			this.buttonCylinder6 = new System.Windows.Forms.Button();
			this.buttonCylinder8 = new System.Windows.Forms.Button();
			this.buttonCylinder10 = new System.Windows.Forms.Button();
			this.buttonCylinder12 = new System.Windows.Forms.Button();
			this.buttonAnalyse = new System.Windows.Forms.Button();
			this.selectFiringOrder1 = new IgnitionAnalyser.Controls.SelectFiringOrder();
			this.buttonSetup = new System.Windows.Forms.Button();
			this.buttonPlay = new System.Windows.Forms.Button();
			this.capturingNotification = new MelnoZa.Common.Controls.CapturingNotification();
			this.rpMmeter1 = new MelnoZa.Common.Controls.RpmMeter();
			this.signalQualityMeterControl1 = new global::CylinderBalance.Controls.SignalQualityMeterControl();
			this.labelBatteryResult = new System.Windows.Forms.Label();
			this.flowLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// flowLayoutPanel1
			// 
			this.flowLayoutPanel1.Controls.Add(this.buttonStartStop);
			this.flowLayoutPanel1.Controls.Add(this.buttonCylinder3);
			this.flowLayoutPanel1.Controls.Add(this.buttonCylinder4);
			this.flowLayoutPanel1.Controls.Add(this.buttonCylinder5);
			this.flowLayoutPanel1.Controls.Add(this.buttonCylinder6);
			this.flowLayoutPanel1.Controls.Add(this.buttonCylinder8);
			this.flowLayoutPanel1.Controls.Add(this.buttonCylinder10);
			this.flowLayoutPanel1.Controls.Add(this.buttonCylinder12);
			this.flowLayoutPanel1.Controls.Add(this.buttonAnalyse);
			this.flowLayoutPanel1.Controls.Add(this.selectFiringOrder1);
			this.flowLayoutPanel1.Controls.Add(this.buttonSetup);
			this.flowLayoutPanel1.Controls.Add(this.buttonPlay);
			this.flowLayoutPanel1.Controls.Add(this.capturingNotification);
			this.flowLayoutPanel1.Controls.Add(this.rpMmeter1);
			this.flowLayoutPanel1.Controls.Add(this.signalQualityMeterControl1);
			this.flowLayoutPanel1.Controls.Add(this.labelBatteryResult);
			resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			// 
			// buttonStartStop
			// 
			resources.ApplyResources(this.buttonStartStop, "buttonStartStop");
			this.buttonStartStop.Name = "buttonStartStop";
			this.buttonStartStop.UseVisualStyleBackColor = true;
			this.buttonStartStop.Click += new System.EventHandler(this.buttonStartStop_Click);
			// 
			// buttonCylinder3
			// 
			resources.ApplyResources(this.buttonCylinder3, "buttonCylinder3");
			this.buttonCylinder3.Name = "buttonCylinder3";
			this.buttonCylinder3.UseVisualStyleBackColor = true;
			this.buttonCylinder3.Click += new System.EventHandler(this.buttonCylinder3_Click);
			// 
			// buttonCylinder4
			// 
			resources.ApplyResources(this.buttonCylinder4, "buttonCylinder4");
			this.buttonCylinder4.Name = "buttonCylinder4";
			this.buttonCylinder4.UseVisualStyleBackColor = true;
			this.buttonCylinder4.Click += new System.EventHandler(this.buttonCylinder4_Click);
			// 
			// buttonCylinder5
			// 
			resources.ApplyResources(this.buttonCylinder5, "buttonCylinder5");
			this.buttonCylinder5.Name = "buttonCylinder5";
			this.buttonCylinder5.UseVisualStyleBackColor = true;
			this.buttonCylinder5.Click += new System.EventHandler(this.buttonCylinder5_Click);
			// 
			// buttonCylinder6
			// 
			resources.ApplyResources(this.buttonCylinder6, "buttonCylinder6");
			this.buttonCylinder6.Name = "buttonCylinder6";
			this.buttonCylinder6.UseVisualStyleBackColor = true;
			this.buttonCylinder6.Click += new System.EventHandler(this.buttonCylinder6_Click);
			// 
			// buttonCylinder8
			// 
			resources.ApplyResources(this.buttonCylinder8, "buttonCylinder8");
			this.buttonCylinder8.Name = "buttonCylinder8";
			this.buttonCylinder8.UseVisualStyleBackColor = true;
			this.buttonCylinder8.Click += new System.EventHandler(this.buttonCylinder8_Click);
			// 
			// buttonCylinder10
			// 
			resources.ApplyResources(this.buttonCylinder10, "buttonCylinder10");
			this.buttonCylinder10.Name = "buttonCylinder10";
			this.buttonCylinder10.UseVisualStyleBackColor = true;
			this.buttonCylinder10.Click += new System.EventHandler(this.buttonCylinder10_Click);
			// 
			// buttonCylinder12
			// 
			resources.ApplyResources(this.buttonCylinder12, "buttonCylinder12");
			this.buttonCylinder12.Name = "buttonCylinder12";
			this.buttonCylinder12.UseVisualStyleBackColor = true;
			this.buttonCylinder12.Click += new System.EventHandler(this.buttonCylinder12_Click);
			// 
			// buttonAnalyse
			// 
			resources.ApplyResources(this.buttonAnalyse, "buttonAnalyse");
			this.buttonAnalyse.Name = "buttonAnalyse";
			this.buttonAnalyse.UseVisualStyleBackColor = true;
			this.buttonAnalyse.Click += new System.EventHandler(this.buttonAnalyse_Click);
			// 
			// selectFiringOrder1
			// 
			this.selectFiringOrder1.CylinderCount = MelnoZa.Common.Persistence.CylinderCount;
			resources.ApplyResources(this.selectFiringOrder1, "selectFiringOrder1");
			this.selectFiringOrder1.Name = "selectFiringOrder1";
			this.selectFiringOrder1.UseVisualStyleBackColor = true;
			this.selectFiringOrder1.Width = 60;
			// 
			// buttonSetup
			// 
			resources.ApplyResources(this.buttonSetup, "buttonSetup");
			this.buttonSetup.Name = "buttonSetup";
			this.buttonSetup.UseVisualStyleBackColor = true;
			this.buttonSetup.Click += new System.EventHandler(this.buttonSetup_Click);
			// 
			// buttonPlay
			// 
			resources.ApplyResources(this.buttonPlay, "buttonPlay");
			this.buttonPlay.Name = "buttonPlay";
			this.buttonPlay.UseVisualStyleBackColor = true;
			this.buttonPlay.Click += new System.EventHandler(this.buttonPlay_Click);
			// 
			// capturingNotification
			// 
			this.capturingNotification.BackColor = System.Drawing.Color.Gray;
			this.capturingNotification.DisplayString = "Idle";
			resources.ApplyResources(this.capturingNotification, "capturingNotification");
			this.capturingNotification.Name = "capturingNotification";
			// 
			// rpMmeter1
			// 
			this.rpMmeter1.BackColor = System.Drawing.Color.Gray;
			this.rpMmeter1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.rpMmeter1.DisplayUnit = "RPM";
			this.rpMmeter1.ErrorMessage = Resources.CaptionNotDetected;
			resources.ApplyResources(this.rpMmeter1, "rpMmeter1");
			this.rpMmeter1.ForeColor = System.Drawing.Color.Black;
			this.rpMmeter1.Name = "rpMmeter1";
			// 
			// signalQualityMeterControl1
			// 
			this.signalQualityMeterControl1.BackColor = System.Drawing.Color.Gray;
			this.signalQualityMeterControl1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.signalQualityMeterControl1, "signalQualityMeterControl1");
			this.signalQualityMeterControl1.Name = "signalQualityMeterControl1";
			// 
			// labelBatteryResult
			// 
			this.labelBatteryResult.BackColor = System.Drawing.SystemColors.Window;
			this.labelBatteryResult.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.labelBatteryResult, "labelBatteryResult");
			this.labelBatteryResult.Name = "labelBatteryResult";
			this.labelBatteryResult.Click += new System.EventHandler(this.labelBatteryResult_Click);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.flowLayoutPanel1);
			this.Name = "CylinderSelector";
			this.flowLayoutPanel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		private void labelBatteryResult_Click(object sender, EventArgs e)
		{
			if (this.LabelBatteryResultClick != null)
			{
				this.LabelBatteryResultClick(sender, e);
			}
		}

		/// <summary>
		/// Has the same signature as EventHandler, but it is a separate delegate type.
		/// </summary>
		public delegate void OnOptionChangeDelegate(object obj, EventArgs args);
	}
}
