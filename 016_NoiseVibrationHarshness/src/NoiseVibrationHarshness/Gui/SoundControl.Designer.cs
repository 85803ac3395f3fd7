namespace NoiseVibrationHarshness.Gui
{
    partial class SoundControl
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SoundControl));
            this.buttonPlay = new System.Windows.Forms.Button();
            this.buttonLoad = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._textBoxFilename = new System.Windows.Forms.TextBox();
            this._label4 = new System.Windows.Forms.Label();
            this._textBoxAudioSampleRate = new System.Windows.Forms.TextBox();
            this._label3 = new System.Windows.Forms.Label();
            this._textBoxAudioNoChannels = new System.Windows.Forms.TextBox();
            this._label2 = new System.Windows.Forms.Label();
            this._textBoxAudioNumberOfSamples = new System.Windows.Forms.TextBox();
            this._label1 = new System.Windows.Forms.Label();
            this._btnToggle = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonPlay
            // 
            resources.ApplyResources(this.buttonPlay, "buttonPlay");
            this.buttonPlay.Name = "buttonPlay";
            this.buttonPlay.UseVisualStyleBackColor = true;
            this.buttonPlay.Click += new System.EventHandler(this.buttonPlay_Click);
            // 
            // buttonLoad
            // 
            resources.ApplyResources(this.buttonLoad, "buttonLoad");
            this.buttonLoad.Name = "buttonLoad";
            this.buttonLoad.UseVisualStyleBackColor = true;
            this.buttonLoad.Click += new System.EventHandler(this.buttonLoad_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this._textBoxFilename);
            this.groupBox1.Controls.Add(this._label4);
            this.groupBox1.Controls.Add(this._textBoxAudioSampleRate);
            this.groupBox1.Controls.Add(this._label3);
            this.groupBox1.Controls.Add(this._textBoxAudioNoChannels);
            this.groupBox1.Controls.Add(this._label2);
            this.groupBox1.Controls.Add(this._textBoxAudioNumberOfSamples);
            this.groupBox1.Controls.Add(this._label1);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // _textBoxFilename
            // 
            resources.ApplyResources(this._textBoxFilename, "textBoxFilename");
            this._textBoxFilename.Name = "textBoxFilename";
            this._textBoxFilename.ReadOnly = true;
            // 
            // _label4
            // 
            resources.ApplyResources(this._label4, "label4");
            this._label4.Name = "label4";
            // 
            // _textBoxAudioSampleRate
            // 
            resources.ApplyResources(this._textBoxAudioSampleRate, "textBoxAudioSampleRate");
            this._textBoxAudioSampleRate.Name = "textBoxAudioSampleRate";
            this._textBoxAudioSampleRate.ReadOnly = true;
            // 
            // _label3
            // 
            resources.ApplyResources(this._label3, "label3");
            this._label3.Name = "label3";
            // 
            // _textBoxAudioNoChannels
            // 
            resources.ApplyResources(this._textBoxAudioNoChannels, "textBoxAudioNoChannels");
            this._textBoxAudioNoChannels.Name = "textBoxAudioNoChannels";
            this._textBoxAudioNoChannels.ReadOnly = true;
            // 
            // _label2
            // 
            resources.ApplyResources(this._label2, "label2");
            this._label2.Name = "label2";
            // 
            // _textBoxAudioNumberOfSamples
            // 
            resources.ApplyResources(this._textBoxAudioNumberOfSamples, "textBoxAudioNumberOfSamples");
            this._textBoxAudioNumberOfSamples.Name = "textBoxAudioNumberOfSamples";
            this._textBoxAudioNumberOfSamples.ReadOnly = true;
            // 
            // _label1
            // 
            resources.ApplyResources(this._label1, "label1");
            this._label1.Name = "label1";
            // 
            // _btnToggle
            // 
            resources.ApplyResources(this._btnToggle, "buttonAdd");
            this._btnToggle.Name = "buttonAdd";
            this._btnToggle.UseVisualStyleBackColor = true;
            this._btnToggle.Click += new System.EventHandler(this.OnPushToTrim_Click);
            // 
            // SoundControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._btnToggle);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonLoad);
            this.Controls.Add(this.buttonPlay);
            this.Name = "SoundControl";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button buttonPlay;
        private System.Windows.Forms.Button buttonLoad;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox _textBoxAudioNoChannels;
        private System.Windows.Forms.Label _label2;
        private System.Windows.Forms.TextBox _textBoxAudioNumberOfSamples;
        private System.Windows.Forms.Label _label1;
        private System.Windows.Forms.TextBox _textBoxFilename;
        private System.Windows.Forms.Label _label4;
        private System.Windows.Forms.TextBox _textBoxAudioSampleRate;
        private System.Windows.Forms.Label _label3;
        private System.Windows.Forms.Button _btnToggle;
    }
}
