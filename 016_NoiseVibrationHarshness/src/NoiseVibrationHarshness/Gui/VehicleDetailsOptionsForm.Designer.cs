namespace NoiseVibrationHarshness.Gui
{
    partial class VehicleDetailsOptionsForm
    {
        private System.Windows.Forms.Button _btnUseGatheredVin;
        private System.Windows.Forms.Button _btnUseEnteredVin;
        private System.Windows.Forms.Label _lblEnteredVin;
        private System.Windows.Forms.Label _lblOBDGatheredVin;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Label label3;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VehicleDetailsOptionsForm));
            this._btnUseGatheredVin = new System.Windows.Forms.Button();
            this._btnUseEnteredVin = new System.Windows.Forms.Button();
            this._lblEnteredVin = new System.Windows.Forms.Label();
            this._lblOBDGatheredVin = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.label3 = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // _btnUseGatheredVin
            // 
            resources.ApplyResources(this._btnUseGatheredVin, "btnUseGatheredVin");
            this._btnUseGatheredVin.Name = "btnUseGatheredVin";
            this._btnUseGatheredVin.UseVisualStyleBackColor = true;
            this._btnUseGatheredVin.Click += new System.EventHandler(this.OnBtnUseGatheredVinClicked);
            // 
            // _btnUseEnteredVin
            // 
            resources.ApplyResources(this._btnUseEnteredVin, "btnUseEnteredVin");
            this._btnUseEnteredVin.Name = "btnUseEnteredVin";
            this._btnUseEnteredVin.UseVisualStyleBackColor = true;
            this._btnUseEnteredVin.Click += new System.EventHandler(this.OnBtnUseEnteredVinClicked);
            // 
            // _lblEnteredVin
            // 
            resources.ApplyResources(this._lblEnteredVin, "lblEnteredVin");
            this._lblEnteredVin.Name = "lblEnteredVin";
            // 
            // _lblOBDGatheredVin
            // 
            resources.ApplyResources(this._lblOBDGatheredVin, "lblOBDGatheredVin");
            this._lblOBDGatheredVin.Name = "lblOBDGatheredVin";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._btnUseEnteredVin, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this._lblOBDGatheredVin, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this._btnUseGatheredVin, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.label2, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this._lblEnteredVin, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel1, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.label3, 0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // VehicleDetailsOptionsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VehicleDetailsOptionsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
