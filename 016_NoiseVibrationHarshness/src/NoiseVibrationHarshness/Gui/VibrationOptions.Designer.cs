namespace NoiseVibrationHarshness.Gui
{
    partial class VibrationOptions
    {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VibrationOptions));
            this.buttonOK = new System.Windows.Forms.Button();
            this.resetButton = new System.Windows.Forms.Button();
            this._Tabs = new System.Windows.Forms.TabControl();
            this._GraphOptionsTab = new System.Windows.Forms.TabPage();
            this._GraphOptions = new NoiseVibrationHarshness.Gui.GraphOptions();
            this._FFTOptionsTab = new System.Windows.Forms.TabPage();
            this._FFTOptions = new NoiseVibrationHarshness.Gui.FftOptions();
            this._FilterOptionsTab = new System.Windows.Forms.TabPage();
            this._FilterOptions = new NoiseVibrationHarshness.Gui.FilterOptions();
            this._FeatureOptionsTab = new System.Windows.Forms.TabPage();
            this._FeatureOptions = new NoiseVibrationHarshness.Gui.FeatureOptions();
            this._Tabs.SuspendLayout();
            this._GraphOptionsTab.SuspendLayout();
            this._FFTOptionsTab.SuspendLayout();
            this._FilterOptionsTab.SuspendLayout();
            this._FeatureOptionsTab.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.OnBtnOkClick);
            // 
            // resetButton
            // 
            resources.ApplyResources(this.resetButton, "resetButton");
            this.resetButton.Name = "resetButton";
            this.resetButton.UseVisualStyleBackColor = true;
            this.resetButton.Click += new System.EventHandler(this.onBtnResetClick);
            // 
            // _Tabs
            // 
            this._Tabs.Controls.Add(this._GraphOptionsTab);
            this._Tabs.Controls.Add(this._FFTOptionsTab);
            this._Tabs.Controls.Add(this._FilterOptionsTab);
            this._Tabs.Controls.Add(this._FeatureOptionsTab);
            resources.ApplyResources(this._Tabs, "_Tabs");
            this._Tabs.Name = "_Tabs";
            this._Tabs.SelectedIndex = 0;
            // 
            // _GraphOptionsTab
            // 
            this._GraphOptionsTab.Controls.Add(this._GraphOptions);
            resources.ApplyResources(this._GraphOptionsTab, "_GraphOptionsTab");
            this._GraphOptionsTab.Name = "_GraphOptionsTab";
            this._GraphOptionsTab.UseVisualStyleBackColor = true;
            // 
            // _GraphOptions
            // 
            resources.ApplyResources(this._GraphOptions, "_GraphOptions");
            this._GraphOptions.Name = "_GraphOptions";
            this._GraphOptions.VibrationAnalyser = null;
            // 
            // _FFTOptionsTab
            // 
            this._FFTOptionsTab.Controls.Add(this._FFTOptions);
            resources.ApplyResources(this._FFTOptionsTab, "_FFTOptionsTab");
            this._FFTOptionsTab.Name = "_FFTOptionsTab";
            this._FFTOptionsTab.UseVisualStyleBackColor = true;
            // 
            // _FFTOptions
            // 
            resources.ApplyResources(this._FFTOptions, "_FFTOptions");
            this._FFTOptions.Name = "_FFTOptions";
            this._FFTOptions.VibrationAnalyser = null;
            // 
            // _FilterOptionsTab
            // 
            this._FilterOptionsTab.Controls.Add(this._FilterOptions);
            resources.ApplyResources(this._FilterOptionsTab, "_FilterOptionsTab");
            this._FilterOptionsTab.Name = "_FilterOptionsTab";
            this._FilterOptionsTab.UseVisualStyleBackColor = true;
            // 
            // _FilterOptions
            // 
            resources.ApplyResources(this._FilterOptions, "_FilterOptions");
            this._FilterOptions.Name = "_FilterOptions";
            this._FilterOptions.VibrationAnalyser = null;
            // 
            // _FeatureOptionsTab
            // 
            this._FeatureOptionsTab.Controls.Add(this._FeatureOptions);
            resources.ApplyResources(this._FeatureOptionsTab, "_FeatureOptionsTab");
            this._FeatureOptionsTab.Name = "_FeatureOptionsTab";
            this._FeatureOptionsTab.UseVisualStyleBackColor = true;
            // 
            // _FeatureOptions
            // 
            this._FeatureOptions.AdvancedMode = false;
            resources.ApplyResources(this._FeatureOptions, "_FeatureOptions");
            this._FeatureOptions.CalculateRoadSpeed = false;
            this._FeatureOptions.EnableObdLogging = false;
            this._FeatureOptions.EnableWizard = false;
            this._FeatureOptions.Name = "_FeatureOptions";
            // 
            // VibrationOptions
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._Tabs);
            this.Controls.Add(this.resetButton);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "VibrationOptions";
            this.ShowIcon = false;
            this._Tabs.ResumeLayout(false);
            this._GraphOptionsTab.ResumeLayout(false);
            this._FFTOptionsTab.ResumeLayout(false);
            this._FFTOptionsTab.PerformLayout();
            this._FilterOptionsTab.ResumeLayout(false);
            this._FeatureOptionsTab.ResumeLayout(false);
            this._FeatureOptionsTab.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.Button buttonOK;
        private FftOptions _FFTOptions;
        private System.Windows.Forms.Button resetButton;
        private System.Windows.Forms.TabControl _Tabs;
        private System.Windows.Forms.TabPage _GraphOptionsTab;
        private FeatureOptions _FeatureOptions;
        private GraphOptions _GraphOptions;
        private System.Windows.Forms.TabPage _FFTOptionsTab;
        private System.Windows.Forms.TabPage _FilterOptionsTab;
        private FilterOptions _FilterOptions;
        private System.Windows.Forms.TabPage _FeatureOptionsTab;
    }
}
