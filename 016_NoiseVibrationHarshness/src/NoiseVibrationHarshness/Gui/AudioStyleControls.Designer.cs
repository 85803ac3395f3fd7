namespace NoiseVibrationHarshness.Gui
{
    partial class AudioStyleControls
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AudioStyleControls));
            this._toolStrip = new System.Windows.Forms.ToolStrip();
            this._toolstripButtonStart = new System.Windows.Forms.ToolStripButton();
            this._toolStripButtonStop = new System.Windows.Forms.ToolStripButton();
            this._toolStripButtonReset = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this._toolStripLabelGear = new System.Windows.Forms.ToolStripLabel();
            this._toolStripLabelCurrentGear = new System.Windows.Forms.ToolStripLabel();
            this._toolStripButtonUpGear = new System.Windows.Forms.ToolStripButton();
            this._toolStripButtonDownGear = new System.Windows.Forms.ToolStripButton();
            this._toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this._toolStripLabelRpm = new System.Windows.Forms.ToolStripLabel();
            this._toolStripRoadSpeedButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this._toolStripLabelMarkers = new System.Windows.Forms.ToolStripLabel();
            this._toolStripButtonPlaceMarker = new System.Windows.Forms.ToolStripButton();
            this._toolStripButtonScrollBackMarker = new System.Windows.Forms.ToolStripButton();
            this._toolStripButtonScrollForwardMarker = new System.Windows.Forms.ToolStripButton();
            this._toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this._toolStripButtonOverRange = new System.Windows.Forms.ToolStripButton();
            this._toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._toolStripLabelPlayBack = new System.Windows.Forms.ToolStripLabel();
            this._toolStripButtonPlaybackBack = new System.Windows.Forms.ToolStripButton();
            this._toolStripButtonPlayBackwards = new System.Windows.Forms.ToolStripButton();
            this._toolStripButtonStepBack = new System.Windows.Forms.ToolStripButton();
            this._toolStripButtonPlaybackStop = new System.Windows.Forms.ToolStripButton();
            this._toolStripButtonPlayForwards = new System.Windows.Forms.ToolStripButton();
            this._toolStripButtonStepForward = new System.Windows.Forms.ToolStripButton();
            this._toolStripButtonFastForward = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._toolStripButtonChannelInfo = new System.Windows.Forms.ToolStripButton();
            this._toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _toolStrip
            // 
            resources.ApplyResources(this._toolStrip, "_toolStrip");
            this._toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._toolstripButtonStart,
            this._toolStripButtonStop,
            this._toolStripButtonReset,
            this.toolStripSeparator4,
            this._toolStripLabelGear,
            this._toolStripLabelCurrentGear,
            this._toolStripButtonUpGear,
            this._toolStripButtonDownGear,
            this._toolStripSeparator8,
            this._toolStripLabelRpm,
            this._toolStripRoadSpeedButton,
            this.toolStripSeparator2,
            this._toolStripLabelMarkers,
            this._toolStripButtonPlaceMarker,
            this._toolStripButtonScrollBackMarker,
            this._toolStripButtonScrollForwardMarker,
            this._toolStripSeparator7,
            this._toolStripButtonOverRange,
            this._toolStripSeparator1,
            this._toolStripLabelPlayBack,
            this._toolStripButtonPlaybackBack,
            this._toolStripButtonPlayBackwards,
            this._toolStripButtonStepBack,
            this._toolStripButtonPlaybackStop,
            this._toolStripButtonPlayForwards,
            this._toolStripButtonStepForward,
            this._toolStripButtonFastForward,
            this.toolStripSeparator1,
            this._toolStripButtonChannelInfo});
            this._toolStrip.Name = "_toolStrip";
            this._toolStrip.Stretch = true;
            // 
            // _toolstripButtonStart
            // 
            this._toolstripButtonStart.Image = NoiseVibrationHarshness.Properties.Resources.RecordIcon;
            resources.ApplyResources(this._toolstripButtonStart, "_toolstripButtonStart");
            this._toolstripButtonStart.Name = "_toolstripButtonStart";
            // 
            // _toolStripButtonStop
            // 
            this._toolStripButtonStop.Image = NoiseVibrationHarshness.Properties.Resources.StopIcon;
            resources.ApplyResources(this._toolStripButtonStop, "_toolStripButtonStop");
            this._toolStripButtonStop.Name = "_toolStripButtonStop";
            // 
            // _toolStripButtonReset
            // 
            this._toolStripButtonReset.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._toolStripButtonReset.Image = NoiseVibrationHarshness.Properties.Resources.RevertIcon;
            resources.ApplyResources(this._toolStripButtonReset, "_toolStripButtonReset");
            this._toolStripButtonReset.Name = "_toolStripButtonReset";
            this._toolStripButtonReset.Text = NoiseVibrationHarshness.Properties.Resources.ResetText;
            this._toolStripButtonReset.ToolTipText = NoiseVibrationHarshness.Properties.Resources.ResetCurrentCaptureText;
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // _toolStripLabelGear
            // 
            this._toolStripLabelGear.Name = "_toolStripLabelGear";
            resources.ApplyResources(this._toolStripLabelGear, "_toolStripLabelGear");
            this._toolStripLabelGear.Text = NoiseVibrationHarshness.Properties.Resources.GearText;
            // 
            // _toolStripLabelCurrentGear
            // 
            resources.ApplyResources(this._toolStripLabelCurrentGear, "_toolStripLabelCurrentGear");
            this._toolStripLabelCurrentGear.Name = "_toolStripLabelCurrentGear";
            this._toolStripLabelCurrentGear.ToolTipText = NoiseVibrationHarshness.Properties.Resources.DisplayCurrentGearText;
            // 
            // _toolStripButtonUpGear
            // 
            this._toolStripButtonUpGear.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._toolStripButtonUpGear.Image = NoiseVibrationHarshness.Properties.Resources.ButtonUpGear;
            resources.ApplyResources(this._toolStripButtonUpGear, "_toolStripButtonUpGear");
            this._toolStripButtonUpGear.Name = "_toolStripButtonUpGear";
            this._toolStripButtonUpGear.ToolTipText = NoiseVibrationHarshness.Properties.Resources.UpGearText;
            // 
            // _toolStripButtonDownGear
            // 
            this._toolStripButtonDownGear.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._toolStripButtonDownGear.Image = NoiseVibrationHarshness.Properties.Resources.ButtonDownGear;
            resources.ApplyResources(this._toolStripButtonDownGear, "_toolStripButtonDownGear");
            this._toolStripButtonDownGear.Name = "_toolStripButtonDownGear";
            this._toolStripButtonDownGear.ToolTipText = NoiseVibrationHarshness.Properties.Resources.DownGearText;
            // 
            // _toolStripSeparator8
            // 
            this._toolStripSeparator8.Name = "_toolStripSeparator8";
            resources.ApplyResources(this._toolStripSeparator8, "_toolStripSeparator8");
            // 
            // _toolStripLabelRpm
            // 
            this._toolStripLabelRpm.ForeColor = System.Drawing.Color.Blue;
            this._toolStripLabelRpm.Name = "_toolStripLabelRpm";
            resources.ApplyResources(this._toolStripLabelRpm, "_toolStripLabelRpm");
            // 
            // _toolStripRoadSpeedButton
            // 
            this._toolStripRoadSpeedButton.ForeColor = System.Drawing.Color.Red;
            this._toolStripRoadSpeedButton.Name = "_toolStripRoadSpeedButton";
            resources.ApplyResources(this._toolStripRoadSpeedButton, "_toolStripRoadSpeedButton");
            this._toolStripRoadSpeedButton.Click += new System.EventHandler(this.OnRoadSpeedButtonClick);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // _toolStripLabelMarkers
            // 
            this._toolStripLabelMarkers.Name = "_toolStripLabelMarkers";
            resources.ApplyResources(this._toolStripLabelMarkers, "_toolStripLabelMarkers");
            // 
            // _toolStripButtonPlaceMarker
            // 
            this._toolStripButtonPlaceMarker.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._toolStripButtonPlaceMarker.Image = NoiseVibrationHarshness.Properties.Resources.ButtonPlaceMarker;
            resources.ApplyResources(this._toolStripButtonPlaceMarker, "_toolStripButtonPlaceMarker");
            this._toolStripButtonPlaceMarker.Name = "_toolStripButtonPlaceMarker";
            this._toolStripButtonPlaceMarker.Text = NoiseVibrationHarshness.Properties.Resources.MarkSignalText;
            this._toolStripButtonPlaceMarker.ToolTipText = NoiseVibrationHarshness.Properties.Resources.PlaceSignalMarkerText;
            // 
            // _toolStripButtonScrollBackMarker
            // 
            this._toolStripButtonScrollBackMarker.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._toolStripButtonScrollBackMarker.Image = NoiseVibrationHarshness.Properties.Resources.ScrollBackMarkerIcon;
            resources.ApplyResources(this._toolStripButtonScrollBackMarker, "_toolStripButtonScrollBackMarker");
            this._toolStripButtonScrollBackMarker.Name = "_toolStripButtonScrollBackMarker";
            this._toolStripButtonScrollBackMarker.ToolTipText = NoiseVibrationHarshness.Properties.Resources.ScrollBackMarkersText;
            // 
            // _toolStripButtonScrollForwardMarker
            // 
            this._toolStripButtonScrollForwardMarker.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._toolStripButtonScrollForwardMarker.Image = NoiseVibrationHarshness.Properties.Resources.ScrollForwardMarkerIcon;
            resources.ApplyResources(this._toolStripButtonScrollForwardMarker, "_toolStripButtonScrollForwardMarker");
            this._toolStripButtonScrollForwardMarker.Name = "_toolStripButtonScrollForwardMarker";
            this._toolStripButtonScrollForwardMarker.ToolTipText = NoiseVibrationHarshness.Properties.Resources.ScrollForwardMarkersText;
            // 
            // _toolStripSeparator7
            // 
            this._toolStripSeparator7.Name = "_toolStripSeparator7";
            resources.ApplyResources(this._toolStripSeparator7, "_toolStripSeparator7");
            // 
            // _toolStripButtonOverRange
            // 
            this._toolStripButtonOverRange.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this._toolStripButtonOverRange, "toolStripButtonOverRange");
            this._toolStripButtonOverRange.ForeColor = System.Drawing.Color.Red;
            this._toolStripButtonOverRange.Image = NoiseVibrationHarshness.Properties.Resources.OverRangeIcon;
            this._toolStripButtonOverRange.Name = "toolStripButtonOverRange";
            // 
            // _toolStripSeparator1
            // 
            this._toolStripSeparator1.Name = "_toolStripSeparator1";
            resources.ApplyResources(this._toolStripSeparator1, "_toolStripSeparator1");
            // 
            // _toolStripLabelPlayBack
            // 
            this._toolStripLabelPlayBack.Name = "_toolStripLabelPlayBack";
            resources.ApplyResources(this._toolStripLabelPlayBack, "_toolStripLabelPlayBack");
            // 
            // _toolStripButtonPlaybackBack
            // 
            this._toolStripButtonPlaybackBack.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._toolStripButtonPlaybackBack, "_toolStripButtonPlaybackBack");
            this._toolStripButtonPlaybackBack.Name = "_toolStripButtonPlaybackBack";
            // 
            // _toolStripButtonPlayBackwards
            // 
            this._toolStripButtonPlayBackwards.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._toolStripButtonPlayBackwards, "_toolStripButtonPlayBackwards");
            this._toolStripButtonPlayBackwards.Name = "_toolStripButtonPlayBackwards";
            // 
            // _toolStripButtonStepBack
            // 
            this._toolStripButtonStepBack.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._toolStripButtonStepBack, "_toolStripButtonStepBack");
            this._toolStripButtonStepBack.Name = "_toolStripButtonStepBack";
            // 
            // _toolStripButtonPlaybackStop
            // 
            this._toolStripButtonPlaybackStop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._toolStripButtonPlaybackStop, "_toolStripButtonPlaybackStop");
            this._toolStripButtonPlaybackStop.Name = "_toolStripButtonPlaybackStop";
            // 
            // _toolStripButtonPlayForwards
            // 
            this._toolStripButtonPlayForwards.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._toolStripButtonPlayForwards, "_toolStripButtonPlayForwards");
            this._toolStripButtonPlayForwards.Name = "_toolStripButtonPlayForwards";
            // 
            // _toolStripButtonStepForward
            // 
            this._toolStripButtonStepForward.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._toolStripButtonStepForward, "_toolStripButtonStepForward");
            this._toolStripButtonStepForward.Name = "_toolStripButtonStepForward";
            // 
            // _toolStripButtonFastForward
            // 
            this._toolStripButtonFastForward.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._toolStripButtonFastForward, "_toolStripButtonFastForward");
            this._toolStripButtonFastForward.Name = "_toolStripButtonFastForward";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // _toolStripButtonChannelInfo
            // 
            this._toolStripButtonChannelInfo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this._toolStripButtonChannelInfo, "_toolStripButtonChannelInfo");
            this._toolStripButtonChannelInfo.Name = "_toolStripButtonChannelInfo";
            // 
            // AudioStyleControls
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._toolStrip);
            this.Name = "AudioStyleControls";
            this._toolStrip.ResumeLayout(false);
            this._toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ToolStrip _toolStrip;
        private System.Windows.Forms.ToolStripSeparator _toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton _toolStripButtonPlaybackBack;
        private System.Windows.Forms.ToolStripButton _toolStripButtonPlayBackwards;
        private System.Windows.Forms.ToolStripButton _toolStripButtonPlaybackStop;
        private System.Windows.Forms.ToolStripButton _toolStripButtonPlayForwards;
        private System.Windows.Forms.ToolStripButton _toolStripButtonFastForward;
        private System.Windows.Forms.ToolStripButton _toolstripButtonStart;
        private System.Windows.Forms.ToolStripButton _toolStripButtonStop;
        private System.Windows.Forms.ToolStripButton _toolStripButtonReset;
        private System.Windows.Forms.ToolStripLabel _toolStripLabelCurrentGear;
        private System.Windows.Forms.ToolStripLabel _toolStripLabelGear;
        private System.Windows.Forms.ToolStripButton _toolStripButtonUpGear;
        private System.Windows.Forms.ToolStripButton _toolStripButtonDownGear;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton _toolStripButtonPlaceMarker;
        private System.Windows.Forms.ToolStripButton _toolStripButtonScrollBackMarker;
        private System.Windows.Forms.ToolStripButton _toolStripButtonScrollForwardMarker;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton _toolStripButtonOverRange;
        private System.Windows.Forms.ToolStripLabel _toolStripLabelMarkers;
        private System.Windows.Forms.ToolStripSeparator _toolStripSeparator7;
        private System.Windows.Forms.ToolStripSeparator _toolStripSeparator8;
        private System.Windows.Forms.ToolStripLabel _toolStripLabelRpm;
        private System.Windows.Forms.ToolStripButton _toolStripRoadSpeedButton;
        private System.Windows.Forms.ToolStripLabel _toolStripLabelPlayBack;
        private System.Windows.Forms.ToolStripButton _toolStripButtonStepBack;
        private System.Windows.Forms.ToolStripButton _toolStripButtonStepForward;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton _toolStripButtonChannelInfo;
    }
}
