/*
 * A row of three check boxes that lets the user choose which kinds of diagnostic tool to search
 * for, with each box's state read back through a read-only flag. The constructor builds the
 * controls first. Outside the designer, it may then relabel the J2534 box according to a feature
 * lookup. SyncJ1939WithRp1210 can be called at any time to overwrite the J1939 box with the global
 * RP1210 searching setting.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Velbebex.Automotive.RP1210;

namespace NoiseVibrationHarshness.Gui.Wizards.Stages
{
    public partial class DiagnosticToolSearchingSelection : UserControl
    {
        public DiagnosticToolSearchingSelection()
        {
            InitializeComponent();

            // At design time the constructor returns before the feature lookup runs, so the
            // designer shows only the text from the resources.
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            {
                return;
            }

            InitialiseGuiStrings();
        }

        public bool EnableJ2534 =>
            cbxJ2534.Checked;

        public bool EnableElm =>
            cbxELM.Checked;

        public bool EnableJ1939 =>
            cbxJ1939.Checked;

        internal void SyncJ1939WithRp1210()
        {
            // This overwrites any choice the user made in the J1939 box, so call it before the
            // user edits the box or before EnableJ1939 is read.
            cbxJ1939.Checked = RP1210Tools.RP1210SearchingEnabled;
        }

        private void InitialiseGuiStrings()
        {
            // The J2534 text changes only when the feature is present and false; a missing feature
            // defaults to true and leaves the resource text in place.
            if (!MelnoZa.Common.Security.FeaturesLookup.GetInstance().GetFeatureBool(
                "BasicDatabaseUserControl", true))
                cbxJ2534.Text = String.Format(MelnoZa.Common.Properties.Resources.SearchJ2534AndELM_InitialiseGuiStrings_Search_Mongoose);
        }
    }

    partial class DiagnosticToolSearchingSelection
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiagnosticToolSearchingSelection));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.cbxJ2534 = new System.Windows.Forms.CheckBox();
            this.cbxJ1939 = new System.Windows.Forms.CheckBox();
            this.cbxELM = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.cbxJ2534, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.cbxJ1939, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.cbxELM, 2, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // cbxJ2534
            // 
            resources.ApplyResources(this.cbxJ2534, "cbxJ2534");
            this.cbxJ2534.Name = "cbxJ2534";
            this.cbxJ2534.UseVisualStyleBackColor = true;
            // 
            // cbxJ1939
            // 
            resources.ApplyResources(this.cbxJ1939, "cbxJ1939");
            this.cbxJ1939.Name = "cbxJ1939";
            this.cbxJ1939.UseVisualStyleBackColor = true;
            // 
            // cbxELM
            // 
            resources.ApplyResources(this.cbxELM, "cbxELM");
            this.cbxELM.Name = "cbxELM";
            this.cbxELM.UseVisualStyleBackColor = true;
            // 
            // DiagnosticToolSearchingSelection
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "DiagnosticToolSearchingSelection";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Private Fields

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.CheckBox cbxJ2534;
        private System.Windows.Forms.CheckBox cbxJ1939;
        private System.Windows.Forms.CheckBox cbxELM;
        #endregion
    }
}
