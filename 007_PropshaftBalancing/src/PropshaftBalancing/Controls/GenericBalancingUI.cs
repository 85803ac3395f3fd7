/*
 * A WinForms user control that hosts one balancing analyser at a time and shows its live state
 * through one-way data bindings: speed and progress, one or two polar weight-placement plots, a
 * strobe/vibration signal view, an FFT spectrum view, and a row of step buttons built from the
 * analyser's step list. SetConfig is the entry point: it clears the current analyser through the
 * private Analyser setter, which unsubscribes, disposes and unbinds it, then builds a new one from
 * the factory, binds it and resets it. The text and message-box methods marshal themselves onto
 * the UI thread when called from another thread. Controller Connected and Disconnected events
 * enable or disable the whole control and show or hide the step buttons.
 */
namespace PropshaftBalancing.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using PropshaftBalancing.Analyser;
    using PropshaftBalancing.Analyser.Common;
    using PropshaftBalancing.Config.Interfaces;
    using PropshaftBalancing.Properties;
    using Velbebex.Devices;

    /// <summary>
    /// Interface defining capabilities of UI form used by balancing routine.
    /// </summary>
    public sealed partial class GenericBalancingUI : UserControl, IBalanceUIControl
    {
        /// <summary>
        /// Current analyser; null until SetConfig receives a non-null config, and replaced only
        /// through the Analyser setter so events and bindings stay in step with it.
        /// </summary>
        private IBalanceAnalyser _balanceAnalyser;
        /// <summary>
        /// Holds the same object as _balanceAnalyser when that is a StrobeDualPlaneBalancer,
        /// otherwise null; it feeds the second polar plot.
        /// </summary>
        private IExtendedBalanceAnalyser _dualPhaseBalanceAnalyser;
        /// <summary>
        /// Converter taken from the outgoing analyser's controller and handed to the next
        /// analyser's controller, so the converter carries over across config changes; while null,
        /// a new controller keeps its own.
        /// </summary>
        private IConverter _converter = null;

        /// <summary>
        /// Instantiates a new instance of the <see cref="GenericBalancingUI"/> class.
        /// </summary>
        public GenericBalancingUI()
        {
            this.InitializeComponent();
            // Called directly so the control starts enabled with the step row visible, before any
            // controller exists to raise Connected.
            this.OnCommunicationControllerConnected();
            // Set after InitializeComponent so it overrides the designer font; the size is in
            // pixels, not points.
            this._informationDisplay.Font = new Font(new FontFamily("Arial"), 16, FontStyle.Bold, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// Gets the algorithm used for balancing analysis
        /// </summary>
        public IBalanceAnalyser Analyser
        {
            get => this._balanceAnalyser;

            // Teardown runs before the new value is stored, so the old controller's events and all
            // bindings are detached while the old instance is still reachable.
            private set
            {
                // unsubscribe methods from events of the current controller if it's not null
                if (this._balanceAnalyser != null)
                {
                    if (this._balanceAnalyser.Controller != null)
                    {
                        this._balanceAnalyser.Controller.Disconnected -= this.OnCommunicationControllerDisconnected;
                        this._balanceAnalyser.Controller.Connected -= this.OnCommunicationControllerConnected;
                        // Captured before Dispose so the converter survives into the next
                        // analyser.
                        this._converter = this._balanceAnalyser.Controller.Converter;
                    }

                    // clear any states of current algorithm
                    this._balanceAnalyser.Dispose();
                    // Clearing is required before BindAlgorithm runs again, because WinForms
                    // throws when two bindings target the same control property.
                    this._speedProgressControl.DataBindings.Clear();
                    this._weightPlacementControl.DataBindings.Clear();
                    this._weightPlacementControl2.DataBindings.Clear();
                    this._signalView.DataBindings.Clear();
                    this._spectrumView.DataBindings.Clear();
                }

                // assign new analyser
                this._balanceAnalyser = value;
                if (this._balanceAnalyser != null)
                {
                    // The new analyser's Controller must be non-null; this branch dereferences it
                    // without the check the old-analyser branch makes.
                    if (this._converter != null)
                    {
                        this._balanceAnalyser.Controller.Converter = this._converter;
                    }

                    // subscribe Disconnected and Connected methods to controller events
                    this._balanceAnalyser.Controller.Disconnected += this.OnCommunicationControllerDisconnected;
                    this._balanceAnalyser.Controller.Connected += this.OnCommunicationControllerConnected;
                    // Rebuilds the step buttons from a copy of the step list.
                    this.PopulateAndBindBalancingSteps(new List<BalancingStep>(this._balanceAnalyser.StepController.Steps));
                    this.BindAlgorithm();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance requires strobe.
        /// </summary>
        /// <value>
        ///   <c>true</c> if requires strobe; otherwise, <c>false</c>.
        /// </value>
        public bool RequiresStrobe
        {
            // if the algorithm used for balancing requires strobe signal
            get { return this._balanceAnalyser.Config is IStrobeBalanceConfig || this._balanceAnalyser.Config is INoPhaseBalanceConfig; }
        }

        /// <summary>
        /// Sets the configuration
        /// </summary>
        /// <param name="config">config object containing specifications used for balancing procedure.</param>
        public void SetConfig(IBalanceConfig config)
        {
            // Runs first even when config is null, so a null config leaves the control with no
            // analyser and no bindings.
            this.Analyser = null;
            if (config != null)
            {
                // The factory receives InvokeAsync as a way to post work onto the UI thread, and
                // this control as the UI.
                this.Analyser = BalancingAnalyserFactory.Create(this.InvokeAsync, this, config);
                // Reset is called only after the setter has bound the controls, so its first
                // property changes already reach the views.
                this.Analyser.Reset();
            }
        }

        /// <summary>
        /// Null text is ignored; an empty string still appends a blank line.
        /// </summary>
        public void AddText(string text)
        {
            if (text == null)
            {
                return;
            }

            if (this.InvokeRequired)
            {
                // Invoke is synchronous, so a worker thread waits until the text is on screen.
                this.Invoke(new Action<string>(this.AddText), new object[] { text });
            }
            else
            {
                this._informationDisplay.ForeColor = Color.Black;
                // Format puts the text before the newline, so each call adds one whole line, e.g.
                // "Spin up" becomes "Spin up" followed by Environment.NewLine.
                this._informationDisplay.Text += string.Format("{1}{0}", Environment.NewLine, text);
                // Moving the caret to the end and scrolling keeps the newest line visible.
                this._informationDisplay.SelectionStart = this._informationDisplay.TextLength;
                this._informationDisplay.ScrollToCaret();
                this._informationDisplay.Refresh();
            }
        }

        public void ClearText()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(this.ClearText));
            }
            else
            {
                this._informationDisplay.Clear();
                // Leaves one empty line and resets the fore colour through AddText's UI-thread
                // branch.
                this.AddText(string.Empty);
            }
        }

        public bool ShowMessageBoxYesNo(string text, string caption)
        {
            if (this.InvokeRequired)
            {
                // Invoke returns object, hence the cast; the worker blocks until the user answers.
                return (bool)this.Invoke(new Func<string, string, bool>(this.ShowMessageBoxYesNo), new object[] { text, caption });
            }
            else
            {
                // Yes maps to true; any other result, including closing the box, maps to false.
                return MessageBox.Show(this, text, caption, System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes;
            }
        }

        /// <summary>
        /// Shows the message box.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="caption">The caption.</param>
        public void ShowMessageBox(string text, string caption)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<string, string>(this.ShowMessageBox), new object[] { text, caption });
            }
            else
            {
                // Shown modelessly with this control as owner, so the call returns without waiting
                // for Ok.
                var x = new MessageBoxDialog(text, caption);
                x.Show(this);
            }
        }

        /// <summary>
        /// Every binding uses DataSourceUpdateMode.Never, so data flows only from the analyser to
        /// the controls.
        /// </summary>
        private void BindAlgorithm()
        {
            this._speedProgressControl.DataBindings.Add("PercentageComplete", this._balanceAnalyser, "PercentageComplete", true, DataSourceUpdateMode.Never);
            this._speedProgressControl.DataBindings.Add("CurrentRPM", this._balanceAnalyser, "CurrentRPM", false, DataSourceUpdateMode.Never);
            // Wrapping the analyser in a BindingSource lets the dotted path "Config.DesiredRPM"
            // resolve through its Config property.
            this._speedProgressControl.DataBindings.Add("DesiredRPM", new BindingSource(this._balanceAnalyser, null), "Config.DesiredRPM", false, DataSourceUpdateMode.Never);
            this._speedProgressControl.DataBindings.Add("DesiredRPMRange", new BindingSource(this._balanceAnalyser, null), "Config.DesiredRPMRange", false, DataSourceUpdateMode.Never);
            // Bound to this control's own RequiresStrobe, which reads the analyser's Config type.
            this._speedProgressControl.DataBindings.Add("RequiresStrobe", this, "RequiresStrobe", false, DataSourceUpdateMode.Never);
            this._speedProgressControl.DataBindings.Add("StrobeSignalValid", this._balanceAnalyser, "StrobeSignalValid", false, DataSourceUpdateMode.Never);
            this._speedProgressControl.DataBindings.Add("VibrationSignalValid", this._balanceAnalyser, "VibrationSignalValid", false, DataSourceUpdateMode.Never);
            this._weightPlacementControl.DataBindings.Add("CurrentPhasePoints", this._balanceAnalyser, "CurrentPhasePoints", true, DataSourceUpdateMode.Never);
            this._weightPlacementControl.DataBindings.Add("WeightPlacementPoints", this._balanceAnalyser, "WeightPlacementPoints", true, DataSourceUpdateMode.Never);
            this._weightPlacementControl.DataBindings.Add("WeightStyle", new BindingSource(this._balanceAnalyser, null), "Config.WeightStyle", true, DataSourceUpdateMode.Never);
            this._weightPlacementControl.DataBindings.Add("Config", this._balanceAnalyser, "Config", true, DataSourceUpdateMode.Never);
            // Bound to the Config instance held at this moment, not through the analyser, so a
            // Config object later swapped into the analyser is not followed.
            this._weightPlacementControl.DataBindings.Add("DirectionOfRotation", this._balanceAnalyser.Config, "NumberingDirection", false, DataSourceUpdateMode.Never);
            this._weightPlacementControl.DataBindings.Add("ShowDirectionOfRotation", this._balanceAnalyser.Config, "ShowDirectionOfRotation", false, DataSourceUpdateMode.Never);

            // no need to have two plots for all algorithms but strobe dual plane balancing
            if (this._balanceAnalyser is StrobeDualPlaneBalancer)
            {
                this._weightPlacementControl.Title = Resources.DualBalanceProcedureFront;
                this._weightPlacementControl2.Title = Resources.DualBalanceProcedureRear;
                // Three equal columns: rear plot in column 0, front plot in column 1, speed
                // control in column 2.
                this._topTable.ColumnStyles[0] = new ColumnStyle(SizeType.Percent, 33F);
                this._topTable.ColumnStyles[1] = new ColumnStyle(SizeType.Percent, 33F);
                this._topTable.ColumnStyles[2] = new ColumnStyle(SizeType.Percent, 33F);
                // The cast exposes the second-plane point properties that the rear plot binds to
                // below.
                this._dualPhaseBalanceAnalyser = this._balanceAnalyser as IExtendedBalanceAnalyser;
                this._weightPlacementControl2.DataBindings.Add("CurrentPhasePoints", this._dualPhaseBalanceAnalyser, "CurrentPhasePoints2", true, DataSourceUpdateMode.Never);
                this._weightPlacementControl2.DataBindings.Add("WeightPlacementPoints", this._dualPhaseBalanceAnalyser, "WeightPlacementPoints2", true, DataSourceUpdateMode.Never);
                this._weightPlacementControl2.DataBindings.Add("WeightStyle", this._balanceAnalyser, "Config.WeightStyle", true, DataSourceUpdateMode.Never);
                this._weightPlacementControl2.DataBindings.Add("DirectionOfRotation", this._balanceAnalyser.Config, "NumberingDirection", false, DataSourceUpdateMode.Never);
                this._weightPlacementControl2.DataBindings.Add("ShowDirectionOfRotation", this._balanceAnalyser.Config, "ShowDirectionOfRotation", false, DataSourceUpdateMode.Never);
            }
            else
            {
                // For all other cases we don't need a second plot.
                this._dualPhaseBalanceAnalyser = null;
                this._weightPlacementControl.Title = string.Empty;
                this._weightPlacementControl2.Title = string.Empty;
                // Column styles are replaced on every bind, so switching between dual-plane and
                // single-plane configs restores the right layout; width 0 hides the second plot
                // and the other two split the width 50/50.
                this._topTable.ColumnStyles[0] = new ColumnStyle(SizeType.Absolute, 0);
                this._topTable.ColumnStyles[1] = new ColumnStyle(SizeType.Percent, 50F);
                this._topTable.ColumnStyles[2] = new ColumnStyle(SizeType.Percent, 50F);
            }

            // Both signals go to one view, and its RequiresStrobe is bound to this control's flag
            // below.
            this._signalView.DataBindings.Add("VibrationSignal", this._balanceAnalyser, "VibrationSignal", true, DataSourceUpdateMode.Never);
            this._signalView.DataBindings.Add("StrobeSignal", this._balanceAnalyser, "StrobeSignal", true, DataSourceUpdateMode.Never);
            this._signalView.DataBindings.Add("RequiresStrobe", this, "RequiresStrobe", false, DataSourceUpdateMode.Never);
            this._spectrumView.DataBindings.Add("FFTSignal", this._balanceAnalyser, "FFTSignal", true, DataSourceUpdateMode.Never);
        }

        /// <summary>
        /// Null actions are ignored; off the UI thread the action is posted with BeginInvoke and
        /// the caller returns before it runs, while on the UI thread it runs immediately.
        /// </summary>
        private void InvokeAsync(Action action)
        {
            if (action == null)
            {
                return;
            }

            if (this.InvokeRequired)
            {
                this.BeginInvoke(action);
            }
            else
            {
                action();
            }
        }

        private void OnCommunicationControllerConnected()
        {
            if (this.InvokeRequired)
            {
                // BeginInvoke keeps the controller's event thread from waiting on the UI thread.
                this.BeginInvoke((MethodInvoker)this.OnCommunicationControllerConnected);
            }
            else
            {
                this.Enabled = true;
                this._generalTable.Visible = true;
            }
        }

        private void OnCommunicationControllerDisconnected()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)this.OnCommunicationControllerDisconnected);
            }
            else
            {
                // Disabling the whole control blocks input to every child, and the step buttons
                // are hidden too.
                this.Enabled = false;
                this._generalTable.Visible = false;
            }
        }

        private void PopulateAndBindBalancingSteps(IList<BalancingStep> steps)
        {
            // Old buttons drop their bindings so they stop tracking the previous analyser's step
            // objects.
            foreach (var control in this._generalTable.Controls)
            {
                if (control is ActiveButton)
                {
                    (control as ActiveButton).DataBindings.Clear();
                }
            }

            this._generalTable.Controls.Clear();
            this._generalTable.ColumnStyles.Clear();
            this._generalTable.ColumnCount = steps.Count;
            // Each step gets an equal share, e.g. 4 steps give 25% per column; with zero steps the
            // division gives infinity, but the loop adds no column.
            float colWidthPercentage = 100f / steps.Count;
            int currentColumn = 0;
            foreach (var currentStep in steps)
            {
                var stepControl = new ActiveButton();
                stepControl.Text = currentStep.Description;
                stepControl.Dock = DockStyle.Fill;
                // The button's Enabled and Active state follow the matching properties of its
                // step.
                stepControl.DataBindings.Add("Enabled", currentStep, "Enabled");
                stepControl.DataBindings.Add("Active", currentStep, "Active");
                // Each iteration's currentStep is captured separately, so each button starts its
                // own step; the null-conditional makes a click do nothing once the analyser has
                // been cleared.
                stepControl.Click += (o, e) => this._balanceAnalyser?.StepController.StartStep(currentStep, true);

                this._generalTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, colWidthPercentage));
                this._generalTable.Controls.Add(stepControl, currentColumn, 0);
                currentColumn++;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            // Clearing the analyser through its setter also disposes it, unsubscribes from its
            // controller and removes all bindings before the base control is disposed.
            if (disposing)
            {
                // destroy the current _balanceAnalyser instance
                this.Analyser = null;
            }

            base.Dispose(disposing);
        }
    }
}
