/*
 * A modal dialog that lets the user pick one of up to four signals, each drawn in its own preview
 * view stacked in a one-column table. The array constructor collapses the unused rows and hands
 * each signal to its view. The shared index iSelSig ties everything together: click handlers set
 * it, UpdateSigViews colours the chosen view blue and the rest black, and SelectedSignal reads the
 * array at that index. A double-click selects the signal and clicks OK, whose DialogResult closes
 * the dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Velbebex.Common;

using BrivaVik.Signals;
namespace MelnoZa
{
  /// <summary>
  /// Signal selection
  /// </summary>
  public class SelectSignal : Form
  {
    /// <summary>
    /// Stays null when only the parameterless constructor is used; SelectedSignal then yields null.
    /// </summary>
    private readonly Signal[] signals;
    /// <summary>
    /// Index shared by the signals array and views SigView0 to SigView3; it starts at 0, so the
    /// first signal is preselected.
    /// </summary>
    private int iSelSig = 0;

    /// <summary>
    /// Every other constructor chains here, so the controls, the icon and the eight event handlers
    /// are set up exactly once.
    /// </summary>
    public SelectSignal()
    {
      this.InitializeComponent();
      Icon = AppResources.GetIcon("MainFormIcon");
      // Event handling
      this.SigView0.Click += new EventHandler(this.SigView0_Click);
      this.SigView1.Click += new EventHandler(this.SigView1_Click);
      this.SigView2.Click += new EventHandler(this.SigView2_Click);
      this.SigView3.Click += new EventHandler(this.SigView3_Click);
      this.SigView0.DoubleClick += new EventHandler(this.SigView0__DoubleClick);
      this.SigView1.DoubleClick += new EventHandler(this.SigView1_DoubleClick);
      this.SigView2.DoubleClick += new EventHandler(this.SigView2_DoubleClick);
      this.SigView3.DoubleClick += new EventHandler(this.SigView3_DoubleClick);
    }

    /// <summary>
    /// The signals array must not be null, since reading its Length would throw a
    /// NullReferenceException.
    /// </summary>
    public SelectSignal(Signal[] signals)
        : this()
    {
      this.signals = signals;

      // Set visibility
      tableLayoutSignals.SuspendLayout();
      // The nested checks collapse rows from the bottom up. For example, Length 2 sets rows 3 and
      // 2 to an absolute height of 0, so the two remaining 25% rows share all the space. An empty
      // array collapses rows 1 to 3 and leaves row 0 showing an empty view.
      if (signals.Length < 4)
      {
        tableLayoutSignals.RowStyles[3].SizeType = SizeType.Absolute;
        tableLayoutSignals.RowStyles[3].Height = 0.0f;
        if (signals.Length < 3)
        {
          tableLayoutSignals.RowStyles[2].SizeType = SizeType.Absolute;
          tableLayoutSignals.RowStyles[2].Height = 0.0f;
          if (signals.Length < 2)
          {
            tableLayoutSignals.RowStyles[1].SizeType = SizeType.Absolute;
            tableLayoutSignals.RowStyles[1].Height = 0.0f;
          }
        }
      }
      // The Suspend/Resume bracket makes the table recompute its layout once, after all row
      // changes are made.
      tableLayoutSignals.ResumeLayout(false);
      tableLayoutSignals.PerformLayout();

      // Update SigView Signal
      if (signals.Length > 0)
      {
        this.SigView0.AutoScaleX = true;
        this.SigView0.AutoScaleY = true;
        this.SigView0.Signal = signals[0];
        if (signals.Length > 1)
        {
          this.SigView1.AutoScaleX = true;
          this.SigView1.AutoScaleY = true;
          this.SigView1.Signal = signals[1];
          if (signals.Length > 2)
          {
            this.SigView2.AutoScaleX = true;
            this.SigView2.AutoScaleY = true;
            this.SigView2.Signal = signals[2];
            // Array elements from index 4 on are never shown and can't be selected.
            if (signals.Length > 3)
            {
              this.SigView3.AutoScaleX = true;
              this.SigView3.AutoScaleY = true;
              this.SigView3.Signal = signals[3];
            }
          }
        }
      }
      // Update SigViews
      this.UpdateSigViews();
    }

    /// <summary>
    /// Sets the prompt text after the signal rows are already set up by the chained constructor.
    /// </summary>
    public SelectSignal(Signal[] signals, string message)
        : this(signals)
    {
      this.labelMessage.Text = message;
    }

    /// <summary>
    /// Returns null when no array was given or the index is past its end; for an empty array, index
    /// 0 gives null.
    /// </summary>
    public Signal SelectedSignal
    {
      get { return this.signals != null && this.iSelSig < this.signals.Length ? this.signals[this.iSelSig] : null; }
    }

    /// <summary>
    /// All four views are recoloured each time, so the previous choice turns black again.
    /// Invalidate forces a repaint so the new ForeColor shows.
    /// </summary>
    protected void UpdateSigViews()
    {
      this.SigView0.ForeColor = this.iSelSig == 0 ? Color.Blue : Color.Black;
      this.SigView0.Invalidate();

      this.SigView1.ForeColor = this.iSelSig == 1 ? Color.Blue : Color.Black;
      this.SigView1.Invalidate();

      this.SigView2.ForeColor = this.iSelSig == 2 ? Color.Blue : Color.Black;
      this.SigView2.Invalidate();

      this.SigView3.ForeColor = this.iSelSig == 3 ? Color.Blue : Color.Black;
      this.SigView3.Invalidate();
    }

    /// <summary>
    /// The click handlers don't check the index against the array length; SelectedSignal does that
    /// check on read.
    /// </summary>
    private void SigView0_Click(object sender, EventArgs e)
    {
      this.iSelSig = 0;
      this.UpdateSigViews();
    }

    private void SigView1_Click(object sender, EventArgs e)
    {
      this.iSelSig = 1;
      this.UpdateSigViews();
    }

    private void SigView2_Click(object sender, EventArgs e)
    {
      this.iSelSig = 2;
      this.UpdateSigViews();
    }

    private void SigView3_Click(object sender, EventArgs e)
    {
      this.iSelSig = 3;
      this.UpdateSigViews();
    }

    /// <summary>
    /// buttonOK has DialogResult.OK, so PerformClick ends a modal ShowDialog with OK and the signal
    /// just selected.
    /// </summary>
    private void SigView0__DoubleClick(object sender, EventArgs e)
    {
      this.iSelSig = 0;
      this.UpdateSigViews();
      this.buttonOK.PerformClick();
    }

    private void SigView1_DoubleClick(object sender, EventArgs e)
    {
      this.iSelSig = 1;
      this.UpdateSigViews();
      this.buttonOK.PerformClick();
    }

    private void SigView2_DoubleClick(object sender, EventArgs e)
    {
      this.iSelSig = 2;
      this.UpdateSigViews();
      this.buttonOK.PerformClick();
    }

    private void SigView3_DoubleClick(object sender, EventArgs e)
    {
      this.iSelSig = 3;
      this.UpdateSigViews();
      this.buttonOK.PerformClick();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // Contained components are released only on explicit disposal; base.Dispose then handles the
      // form's own controls.
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      BrivaVik.Ranges.RangeD rangeD1 = new BrivaVik.Ranges.RangeD();
      BrivaVik.Ranges.RangeD rangeD2 = new BrivaVik.Ranges.RangeD();
      BrivaVik.Ranges.RangeD rangeD3 = new BrivaVik.Ranges.RangeD();
      BrivaVik.Ranges.RangeD rangeD4 = new BrivaVik.Ranges.RangeD();
      BrivaVik.Ranges.RangeD rangeD5 = new BrivaVik.Ranges.RangeD();
      BrivaVik.Ranges.RangeD rangeD6 = new BrivaVik.Ranges.RangeD();
      BrivaVik.Ranges.RangeD rangeD7 = new BrivaVik.Ranges.RangeD();
      BrivaVik.Ranges.RangeD rangeD8 = new BrivaVik.Ranges.RangeD();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectSignal));
      this.labelMessage = new System.Windows.Forms.Label();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.buttonOK = new System.Windows.Forms.Button();
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.tableLayoutSignals = new System.Windows.Forms.TableLayoutPanel();
      this.SigView0 = new MelnoZa.Common.SimpleSignalView();
      this.SigView1 = new MelnoZa.Common.SimpleSignalView();
      this.SigView2 = new MelnoZa.Common.SimpleSignalView();
      this.SigView3 = new MelnoZa.Common.SimpleSignalView();
      this.tableLayoutPanel1.SuspendLayout();
      this.tableLayoutSignals.SuspendLayout();
      this.SuspendLayout();
      // 
      // labelMessage
      // 
      this.labelMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
      this.labelMessage.AutoSize = true;
      this.tableLayoutPanel1.SetColumnSpan(this.labelMessage, 2);
      this.labelMessage.Location = new System.Drawing.Point(3, 0);
      this.labelMessage.Name = "labelMessage";
      this.labelMessage.Size = new System.Drawing.Size(450, 13);
      this.labelMessage.TabIndex = 1;
      this.labelMessage.Text = "label1";
      // 
      // buttonCancel
      // 
      this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Location = new System.Drawing.Point(379, 231);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new System.Drawing.Size(74, 24);
      this.buttonCancel.TabIndex = 2;
      this.buttonCancel.Text = MelnoZa.Properties.Resources.Caption_Cancel;
      this.buttonCancel.UseVisualStyleBackColor = true;
      // 
      // buttonOK
      // 
      this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonOK.Location = new System.Drawing.Point(304, 231);
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.Size = new System.Drawing.Size(69, 24);
      this.buttonOK.TabIndex = 3;
      this.buttonOK.Text = MelnoZa.Properties.Resources.Caption_Ok;
      this.buttonOK.UseVisualStyleBackColor = true;
      // 
      // tableLayoutPanel1
      // 
      this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.tableLayoutPanel1.ColumnCount = 2;
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
      this.tableLayoutPanel1.Controls.Add(this.buttonOK, 0, 3);
      this.tableLayoutPanel1.Controls.Add(this.buttonCancel, 1, 3);
      this.tableLayoutPanel1.Controls.Add(this.labelMessage, 0, 0);
      this.tableLayoutPanel1.Controls.Add(this.tableLayoutSignals, 0, 1);
      this.tableLayoutPanel1.Location = new System.Drawing.Point(12, 12);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      this.tableLayoutPanel1.RowCount = 4;
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
      this.tableLayoutPanel1.Size = new System.Drawing.Size(456, 258);
      this.tableLayoutPanel1.TabIndex = 4;
      // 
      // tableLayoutSignals
      // 
      this.tableLayoutSignals.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.tableLayoutSignals.ColumnCount = 1;
      this.tableLayoutPanel1.SetColumnSpan(this.tableLayoutSignals, 2);
      this.tableLayoutSignals.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutSignals.Controls.Add(this.SigView0, 0, 0);
      this.tableLayoutSignals.Controls.Add(this.SigView1, 0, 1);
      this.tableLayoutSignals.Controls.Add(this.SigView2, 0, 2);
      this.tableLayoutSignals.Controls.Add(this.SigView3, 0, 3);
      this.tableLayoutSignals.Location = new System.Drawing.Point(3, 16);
      this.tableLayoutSignals.Name = "tableLayoutSignals";
      this.tableLayoutSignals.RowCount = 4;
      this.tableLayoutSignals.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
      this.tableLayoutSignals.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
      this.tableLayoutSignals.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
      this.tableLayoutSignals.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
      this.tableLayoutSignals.Size = new System.Drawing.Size(450, 199);
      this.tableLayoutSignals.TabIndex = 4;
      // 
      // SigView0
      // 
      this.SigView0.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.SigView0.BackColor = System.Drawing.Color.White;
      this.SigView0.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.SigView0.Location = new System.Drawing.Point(3, 3);
      this.SigView0.MouseZooming = System.Windows.Forms.ScrollBars.None;
      this.SigView0.Name = "sigView0";
      rangeD1.High = 1D;
      rangeD1.Length = 1D;
      rangeD1.Low = 0D;
      this.SigView0.RangeX = rangeD1;
      rangeD2.High = 1D;
      rangeD2.Length = 1D;
      rangeD2.Low = 0D;
      this.SigView0.RangeY = rangeD2;
      this.SigView0.Size = new System.Drawing.Size(444, 43);
      this.SigView0.TabIndex = 0;
      this.SigView0.Text = "simpleSignalView1";
      // 
      // SigView1
      // 
      this.SigView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.SigView1.BackColor = System.Drawing.Color.White;
      this.SigView1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.SigView1.Location = new System.Drawing.Point(3, 52);
      this.SigView1.MouseZooming = System.Windows.Forms.ScrollBars.None;
      this.SigView1.Name = "sigView1";
      rangeD3.High = 1D;
      rangeD3.Length = 1D;
      rangeD3.Low = 0D;
      this.SigView1.RangeX = rangeD3;
      rangeD4.High = 1D;
      rangeD4.Length = 1D;
      rangeD4.Low = 0D;
      this.SigView1.RangeY = rangeD4;
      this.SigView1.Size = new System.Drawing.Size(444, 43);
      this.SigView1.TabIndex = 1;
      this.SigView1.Text = "simpleSignalView2";
      // 
      // SigView2
      // 
      this.SigView2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.SigView2.BackColor = System.Drawing.Color.White;
      this.SigView2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.SigView2.Location = new System.Drawing.Point(3, 101);
      this.SigView2.MouseZooming = System.Windows.Forms.ScrollBars.None;
      this.SigView2.Name = "sigView2";
      rangeD5.High = 1D;
      rangeD5.Length = 1D;
      rangeD5.Low = 0D;
      this.SigView2.RangeX = rangeD5;
      rangeD6.High = 1D;
      rangeD6.Length = 1D;
      rangeD6.Low = 0D;
      this.SigView2.RangeY = rangeD6;
      this.SigView2.Size = new System.Drawing.Size(444, 43);
      this.SigView2.TabIndex = 2;
      this.SigView2.Text = "simpleSignalView3";
      // 
      // SigView3
      // 
      this.SigView3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.SigView3.BackColor = System.Drawing.Color.White;
      this.SigView3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.SigView3.Location = new System.Drawing.Point(3, 150);
      this.SigView3.MouseZooming = System.Windows.Forms.ScrollBars.None;
      this.SigView3.Name = "sigView3";
      rangeD7.High = 1D;
      rangeD7.Length = 1D;
      rangeD7.Low = 0D;
      this.SigView3.RangeX = rangeD7;
      rangeD8.High = 1D;
      rangeD8.Length = 1D;
      rangeD8.Low = 0D;
      this.SigView3.RangeY = rangeD8;
      this.SigView3.Size = new System.Drawing.Size(444, 46);
      this.SigView3.TabIndex = 3;
      this.SigView3.Text = "simpleSignalView4";
      // 
      // SelectSignal
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.buttonCancel;
      this.ClientSize = new System.Drawing.Size(480, 282);
      this.Controls.Add(this.tableLayoutPanel1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MinimizeBox = false;
      this.Name = "SelectSignal";
      this.Text = MelnoZa.Properties.Resources.Caption_SelectSignal;
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      this.tableLayoutSignals.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label labelMessage;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.TableLayoutPanel tableLayoutSignals;
    private MelnoZa.Common.SimpleSignalView SigView0;
    private MelnoZa.Common.SimpleSignalView SigView1;
    private MelnoZa.Common.SimpleSignalView SigView2;
    private MelnoZa.Common.SimpleSignalView SigView3;
  }
}
