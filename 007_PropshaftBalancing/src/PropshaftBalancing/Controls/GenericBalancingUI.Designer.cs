namespace PropshaftBalancing.Controls
{
    partial class GenericBalancingUI
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private PolarGraphComponent _weightPlacementControl;
        private BalancingRunControl _speedProgressControl;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.SplitContainer splitContainer5;
        private System.Windows.Forms.SplitContainer splitContainer6;
        private System.Windows.Forms.TextBox _informationDisplay;
        private System.Windows.Forms.SplitContainer splitContainer7;
        private VibrationStrobeSignalView _signalView;
        private FFTSignalView _spectrumView;
        private System.Windows.Forms.TableLayoutPanel _generalTable;
        private System.Windows.Forms.TableLayoutPanel _topTable;
        private PolarGraphComponent _weightPlacementControl2;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            BrivaVik.Controls.Grid grid1 = new BrivaVik.Controls.Grid();
            BrivaVik.Ranges.RangeD rangeD1 = new BrivaVik.Ranges.RangeD();
            BrivaVik.Controls.Grid grid2 = new BrivaVik.Controls.Grid();
            BrivaVik.Ranges.RangeD rangeD2 = new BrivaVik.Ranges.RangeD();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this._weightPlacementControl = new PolarGraphComponent();
            this._speedProgressControl = new BalancingRunControl();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this._topTable = new System.Windows.Forms.TableLayoutPanel();
            this._weightPlacementControl2 = new PolarGraphComponent();
            this.panel4 = new System.Windows.Forms.Panel();
            this.panel5 = new System.Windows.Forms.Panel();
            this.splitContainer5 = new System.Windows.Forms.SplitContainer();
            this.splitContainer6 = new System.Windows.Forms.SplitContainer();
            this._informationDisplay = new System.Windows.Forms.TextBox();
            this._generalTable = new System.Windows.Forms.TableLayoutPanel();
            this.splitContainer7 = new System.Windows.Forms.SplitContainer();
            this._signalView = new VibrationStrobeSignalView();
            this._spectrumView = new FFTSignalView();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this._topTable.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel5.SuspendLayout();
            this.splitContainer5.Panel1.SuspendLayout();
            this.splitContainer5.Panel2.SuspendLayout();
            this.splitContainer5.SuspendLayout();
            this.splitContainer6.Panel1.SuspendLayout();
            this.splitContainer6.Panel2.SuspendLayout();
            this.splitContainer6.SuspendLayout();
            this.splitContainer7.Panel1.SuspendLayout();
            this.splitContainer7.Panel2.SuspendLayout();
            this.splitContainer7.SuspendLayout();
            this.SuspendLayout();
            //
            // tableLayoutPanel4
            //
            this.tableLayoutPanel4.ColumnCount = 3;
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 47.77948F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 52.22052F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 130F));
            this.tableLayoutPanel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel4.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.RowCount = 2;
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel4.Size = new System.Drawing.Size(200, 100);
            this.tableLayoutPanel4.TabIndex = 0;
            //
            // _weightPlacementControl
            //
            this._weightPlacementControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this._weightPlacementControl.Location = new System.Drawing.Point(3, 3);
            this._weightPlacementControl.Name = "_weightPlacementControl";
            this._weightPlacementControl.Size = new System.Drawing.Size(368, 320);
            this._weightPlacementControl.TabIndex = 0;
            this._weightPlacementControl.Text = "polarGraphComponent1";
            //
            // _speedProgressControl
            //
            this._speedProgressControl.CurrentRPM = 1;
            this._speedProgressControl.DesiredRPM = 3500;
            this._speedProgressControl.DesiredRPMRange = 250;
            this._speedProgressControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this._speedProgressControl.Location = new System.Drawing.Point(751, 3);
            this._speedProgressControl.Name = "_speedProgressControl";
            this._speedProgressControl.PercentageComplete = 0;
            this._speedProgressControl.RequiresStrobe = false;
            this._speedProgressControl.Size = new System.Drawing.Size(368, 320);
            this._speedProgressControl.StrobeSignalValid = false;
            this._speedProgressControl.TabIndex = 0;
            this._speedProgressControl.Text = "propshaftAcceleration1";
            this._speedProgressControl.VibrationSignalValid = false;
            //
            // splitContainer2
            //
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            //
            // splitContainer2.Panel1
            //
            this.splitContainer2.Panel1.Controls.Add(this._topTable);
            //
            // splitContainer2.Panel2
            //
            this.splitContainer2.Panel2.Controls.Add(this.panel4);
            this.splitContainer2.Size = new System.Drawing.Size(1122, 632);
            this.splitContainer2.SplitterDistance = 326;
            this.splitContainer2.TabIndex = 0;
            //
            // _topTable
            //
            this._topTable.ColumnCount = 3;
            this._topTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this._topTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this._topTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this._topTable.Controls.Add(this._weightPlacementControl2, 0, 0);
            this._topTable.Controls.Add(this._weightPlacementControl, 1, 0);
            this._topTable.Controls.Add(this._speedProgressControl, 2, 0);
            this._topTable.Dock = System.Windows.Forms.DockStyle.Fill;
            this._topTable.Location = new System.Drawing.Point(0, 0);
            this._topTable.Name = "_topTable";
            this._topTable.RowCount = 1;
            this._topTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._topTable.Size = new System.Drawing.Size(1122, 326);
            this._topTable.TabIndex = 1;
            //
            // _weightPlacementControl2
            //
            this._weightPlacementControl2.Dock = System.Windows.Forms.DockStyle.Fill;
            this._weightPlacementControl2.Location = new System.Drawing.Point(377, 3);
            this._weightPlacementControl2.Name = "_weightPlacementControl2";
            this._weightPlacementControl2.Size = new System.Drawing.Size(368, 320);
            this._weightPlacementControl2.Text = "polarGraphComponent1";
            //
            // panel4
            //
            this.panel4.Controls.Add(this.panel5);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel4.Location = new System.Drawing.Point(0, 0);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(1122, 302);
            this.panel4.TabIndex = 26;
            //
            // panel5
            //
            this.panel5.Controls.Add(this.splitContainer5);
            this.panel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel5.Location = new System.Drawing.Point(0, 0);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(1122, 302);
            this.panel5.TabIndex = 28;
            //
            // splitContainer5
            //
            this.splitContainer5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer5.Location = new System.Drawing.Point(0, 0);
            this.splitContainer5.Name = "splitContainer5";
            this.splitContainer5.Orientation = System.Windows.Forms.Orientation.Horizontal;
            //
            // splitContainer5.Panel1
            //
            this.splitContainer5.Panel1.Controls.Add(this.splitContainer6);
            //
            // splitContainer5.Panel2
            //
            this.splitContainer5.Panel2.Controls.Add(this.splitContainer7);
            this.splitContainer5.Size = new System.Drawing.Size(1122, 302);
            this.splitContainer5.SplitterDistance = 191;
            this.splitContainer5.TabIndex = 0;
            //
            // splitContainer6
            //
            this.splitContainer6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer6.Location = new System.Drawing.Point(0, 0);
            this.splitContainer6.Name = "splitContainer6";
            //
            // splitContainer6.Panel1
            //
            this.splitContainer6.Panel1.Controls.Add(this._informationDisplay);
            //
            // splitContainer6.Panel2
            //
            this.splitContainer6.Panel2.Controls.Add(this._generalTable);
            this.splitContainer6.Size = new System.Drawing.Size(1122, 191);
            this.splitContainer6.SplitterDistance = 554;
            this.splitContainer6.TabIndex = 0;
            //
            // _informationDisplay
            //
            this._informationDisplay.AcceptsReturn = true;
            this._informationDisplay.Dock = System.Windows.Forms.DockStyle.Fill;
            this._informationDisplay.Location = new System.Drawing.Point(0, 0);
            this._informationDisplay.Multiline = true;
            this._informationDisplay.Name = "_informationDisplay";
            this._informationDisplay.ReadOnly = true;
            this._informationDisplay.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this._informationDisplay.Size = new System.Drawing.Size(554, 191);
            this._informationDisplay.TabIndex = 21;
            //
            // _generalTable
            //
            this._generalTable.AutoSize = true;
            this._generalTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 582F));
            this._generalTable.Dock = System.Windows.Forms.DockStyle.Fill;
            this._generalTable.Location = new System.Drawing.Point(0, 0);
            this._generalTable.Name = "_balancingStepsTable";
            this._generalTable.RowCount = 1;
            this._generalTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._generalTable.Size = new System.Drawing.Size(564, 191);
            this._generalTable.TabIndex = 0;
            //
            // splitContainer7
            //
            this.splitContainer7.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer7.Location = new System.Drawing.Point(0, 0);
            this.splitContainer7.Name = "splitContainer7";
            //
            // splitContainer7.Panel1
            //
            this.splitContainer7.Panel1.Controls.Add(this._signalView);
            //
            // splitContainer7.Panel2
            //
            this.splitContainer7.Panel2.Controls.Add(this._spectrumView);
            this.splitContainer7.Size = new System.Drawing.Size(1122, 107);
            this.splitContainer7.SplitterDistance = 554;
            this.splitContainer7.TabIndex = 0;
            //
            // _signalView
            //
            this._signalView.AutoScale = false;
            this._signalView.AutoScaleY = false;
            this._signalView.BackColor = System.Drawing.SystemColors.Window;
            this._signalView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._signalView.ChannelBackColor = System.Drawing.Color.White;
            this._signalView.ChannelCount = 4;
            this._signalView.ChannelLayout = BrivaVik.Controls.ChannelLayouts.Stacked;
            this._signalView.Dock = System.Windows.Forms.DockStyle.Fill;
            grid1.Color = System.Drawing.Color.LightGray;
            grid1.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            grid1.Visible = true;
            this._signalView.Grid = grid1;
            this._signalView.GridVisible = true;
            this._signalView.Location = new System.Drawing.Point(0, 0);
            this._signalView.MasterYAxis = 0;
            this._signalView.MouseMode = BrivaVik.Controls.MouseModes.Zoom;
            this._signalView.MouseZooming = System.Windows.Forms.ScrollBars.Both;
            this._signalView.Name = "_signalView";
            this._signalView.Padding = new System.Windows.Forms.Padding(5);
            rangeD1.High = 1D;
            rangeD1.Length = 1D;
            rangeD1.Low = 0D;
            this._signalView.RangeX = rangeD1;
            this._signalView.RequiresStrobe = true;
            this._signalView.ShowXAxis = true;
            this._signalView.ShowYAxis = true;
            this._signalView.Signal = null;
            this._signalView.Size = new System.Drawing.Size(554, 107);
            this._signalView.StrobeSignal = null;
            this._signalView.TabIndex = 0;
            this._signalView.VibrationSignal = null;
            this._signalView.XAxisColor = System.Drawing.SystemColors.ControlText;
            //
            // _spectrumView
            //
            this._spectrumView.AutoScale = false;
            this._spectrumView.AutoScaleY = false;
            this._spectrumView.BackColor = System.Drawing.SystemColors.Window;
            this._spectrumView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._spectrumView.ChannelBackColor = System.Drawing.Color.White;
            this._spectrumView.ChannelCount = 1;
            this._spectrumView.ChannelLayout = BrivaVik.Controls.ChannelLayouts.Stacked;
            this._spectrumView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._spectrumView.FFTSignal = null;
            grid2.Color = System.Drawing.Color.LightGray;
            grid2.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            grid2.Visible = true;
            this._spectrumView.Grid = grid2;
            this._spectrumView.GridVisible = true;
            this._spectrumView.Location = new System.Drawing.Point(0, 0);
            this._spectrumView.MasterYAxis = 0;
            this._spectrumView.MouseMode = BrivaVik.Controls.MouseModes.Zoom;
            this._spectrumView.MouseZooming = System.Windows.Forms.ScrollBars.Both;
            this._spectrumView.Name = "_spectrumView";
            this._spectrumView.Padding = new System.Windows.Forms.Padding(5);
            rangeD2.High = 1D;
            rangeD2.Length = 1D;
            rangeD2.Low = 0D;
            this._spectrumView.RangeX = rangeD2;
            this._spectrumView.ShowXAxis = true;
            this._spectrumView.ShowYAxis = true;
            this._spectrumView.Signal = null;
            this._spectrumView.Size = new System.Drawing.Size(564, 107);
            this._spectrumView.TabIndex = 0;
            this._spectrumView.XAxisColor = System.Drawing.SystemColors.ControlText;
            //
            // GenericBalancingUI
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer2);
            this.Name = "GenericBalancingUI";
            this.Size = new System.Drawing.Size(1122, 632);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this._topTable.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.splitContainer5.Panel1.ResumeLayout(false);
            this.splitContainer5.Panel2.ResumeLayout(false);
            this.splitContainer5.ResumeLayout(false);
            this.splitContainer6.Panel1.ResumeLayout(false);
            this.splitContainer6.Panel1.PerformLayout();
            this.splitContainer6.Panel2.ResumeLayout(false);
            this.splitContainer6.Panel2.PerformLayout();
            this.splitContainer6.ResumeLayout(false);
            this.splitContainer7.Panel1.ResumeLayout(false);
            this.splitContainer7.Panel2.ResumeLayout(false);
            this.splitContainer7.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
