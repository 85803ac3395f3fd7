/*
 * Wizard step that tells the user where to plug in the vibration sensor or microphone and shows a
 * live signal meter for it. Each time the step is shown, it picks the prompt text and wiring
 * picture from the stored hardware configuration and the converter's channel count. It then scales
 * the meter from the first NVH box's voltage range and asks the host to switch to the Setup tab.
 * SetVibrationSettings must be called before the step is first shown, because OnShowStep reads the
 * settings at its start without a null check.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using QuavoRix.Windows.Forms;
using MelnoZa.Common.Controls;
using MelnoZa.Common.WizardSteps;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.VibrationSettings;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration;
using Velbebex.Common;
using BrivaVik.Ranges;
using TSWizards;
using Resources = MelnoZa.Common.Properties.Resources;

internal class ConnectAccelerometerStage : BaseStepNoHelp, IMoveToTabNotifier
{
    /// <summary>
    /// Source of the hardware configuration and converter, read again on every show so that changes
    /// made between visits are picked up.
    /// </summary>
    private IVibrationSettings _vibrationSettings;
    private System.ComponentModel.IContainer components;

    public event Action<NoiseVibrationHarshness.Gui.NVHTab> MoveToTab;

    public void InvokeMoveToTabEvent(NVHTab n)
    {
        MoveToTab?.Invoke(n);
    }

    public ConnectAccelerometerStage()
    {
        InitializeComponent();
    }

    public void SetVibrationSettings(IVibrationSettings vibrationSettings)
    {
        _vibrationSettings = vibrationSettings;
    }

    public void SetSignalValue(double d)
    {
        _signalQualityVibrationControl.Value = d;
    }
    
    /// <summary>
    /// A null range leaves the meter's previous bounds in place. Min is pinned to 0 and only High
    /// is used, so a range of -5..5 gives a meter scale of 0..5.
    /// </summary>
    public void SetSignalRange(RangeD scopeRange)
    {
        if (scopeRange != null)
        {
            _signalQualityVibrationControl.Min = 0;
            _signalQualityVibrationControl.Max = scopeRange.High;
        }
    }

    public void ResetSignalHistory()
    {
        _signalQualityVibrationControl.ResetHistory();
    }

    protected override void OnShowStep(ShowStepEventArgs e)
    {
        base.OnShowStep(e);
        NvhHardwareConfiguration config = _vibrationSettings.NvhHardwareConfiguration;
        bool lessThanThreeChannels = _vibrationSettings.Converter.IsLessThanThreeChannels;
           
        // The three-axis setup is checked before the microphone flag, so a three-axis
        // configuration never takes the microphone branch. The channel count changes the picture
        // in both accelerometer branches and the prompt only in the three-axis branch. The
        // microphone picture is the same whatever the channel count.
        if (config.SensorSetup == SensorSetup.ThreeAxis)
        {
            //Connect accelerometer to channels A, B and C
            _promptText.Text = lessThanThreeChannels ? Resources.ConnectAccelerometerStage_OnShowStep_Connect_the_accelerometer_to_channels_A__and_B_of_the_GarraRio : Resources.ConnectAccelerometerStage_OnShowStep_Connect_the_accelerometer_to_channels_A__B_and_C_of_the_GarraRio;
            _pictureBox.Image = lessThanThreeChannels ? AppResources.GetImage("_2ChanScope_3ChanNvhBox") : AppResources.GetImage("_4ChanScope_3ChanNvhBox");
        }
        else if (config.UsesMicrophone)
        {
            //Connect microphone to Channel B
            _promptText.Text = Resources.ConnectAccelerometerStage_OnShowStep_Connect_the_microphone_to_channel_B_of_the_GarraRio;
            _pictureBox.Image = AppResources.GetImage("_4ChanScope_Mic");
        }
        else
        {
            //Connect accelerometer to Channel B
            _promptText.Text = Resources.ConnectAccelerometerStage_OnShowStep_Connect_the_accelerometer_to_channel_B_of_the_GarraRio;
            _pictureBox.Image = lessThanThreeChannels ? AppResources.GetImage("_2ChanScope_1ChanNvhBox") : AppResources.GetImage("_4ChanScope_1ChanNvhBox");
        }

        // Only the first box configuration's voltage range scales the meter. When there is no box
        // configuration, the bounds from the last call stay in place.
        if (_vibrationSettings != null && _vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations.FirstOrDefault() != null)
        {
            RangeD scopeRange = _vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations.FirstOrDefault().VoltageRange.Range;
            SetSignalRange(scopeRange);
        }

        // Raised on every show, whichever direction the wizard is moving, after the prompt and
        // meter are set.
        InvokeMoveToTabEvent(NVHTab.Setup);
    }

    /// <summary>
    /// Releases the designer's component container, then lets the base class dispose the child
    /// controls.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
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
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectAccelerometerStage));
        _promptText = new Label();
        lblPromptNext = new Label();
        _pictureBox = new PictureBox();
        _signalQualityVibrationControl = new EqualiserControl();
        tableLayoutPanel1 = new TableLayoutPanel();
        tableLayoutPanel2 = new TableLayoutPanel();
        tableLayoutPanel3 = new TableLayoutPanel();
        ((System.ComponentModel.ISupportInitialize)_pictureBox).BeginInit();
        tableLayoutPanel1.SuspendLayout();
        tableLayoutPanel2.SuspendLayout();
        tableLayoutPanel3.SuspendLayout();
        SuspendLayout();
        // 
        // Description
        // 
        resources.ApplyResources(Description, "Description");
        // 
        // _promptText
        // 
        resources.ApplyResources(_promptText, "_promptText");
        _promptText.Name = "_promptText";
        // 
        // lblPromptNext
        // 
        resources.ApplyResources(lblPromptNext, "lblPromptNext");
        lblPromptNext.Name = "lblPromptNext";
        // 
        // _pictureBox
        // 
        resources.ApplyResources(_pictureBox, "_pictureBox");
        _pictureBox.Name = "_pictureBox";
        _pictureBox.TabStop = false;
        // 
        // _signalQualityVibrationControl
        // 
        resources.ApplyResources(_signalQualityVibrationControl, "_signalQualityVibrationControl");
        _signalQualityVibrationControl.Horizontal = true;
        _signalQualityVibrationControl.Name = "_signalQualityVibrationControl";
        // 
        // tableLayoutPanel1
        // 
        resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
        tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 0, 1);
        tableLayoutPanel1.Controls.Add(_promptText, 0, 0);
        tableLayoutPanel1.Name = "tableLayoutPanel1";
        // 
        // tableLayoutPanel2
        // 
        resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
        tableLayoutPanel2.Controls.Add(tableLayoutPanel3, 1, 0);
        tableLayoutPanel2.Controls.Add(_pictureBox, 0, 0);
        tableLayoutPanel2.Name = "tableLayoutPanel2";
        // 
        // tableLayoutPanel3
        // 
        resources.ApplyResources(tableLayoutPanel3, "tableLayoutPanel3");
        tableLayoutPanel3.Controls.Add(_signalQualityVibrationControl, 0, 0);
        tableLayoutPanel3.Controls.Add(lblPromptNext, 0, 1);
        tableLayoutPanel3.Name = "tableLayoutPanel3";
        // 
        // ConnectAccelerometerStage
        // 
        Controls.Add(tableLayoutPanel1);
        Name = "ConnectAccelerometerStage";
        resources.ApplyResources(this, "$this");
        Controls.SetChildIndex(Description, 0);
        Controls.SetChildIndex(tableLayoutPanel1, 0);
        ((System.ComponentModel.ISupportInitialize)_pictureBox).EndInit();
        tableLayoutPanel1.ResumeLayout(false);
        tableLayoutPanel1.PerformLayout();
        tableLayoutPanel2.ResumeLayout(false);
        tableLayoutPanel2.PerformLayout();
        tableLayoutPanel3.ResumeLayout(false);
        ResumeLayout(false);
    }

    private System.Windows.Forms.Label _promptText;
    private PictureBox _pictureBox;
    private Label lblPromptNext;
    private TableLayoutPanel tableLayoutPanel1;
    private TableLayoutPanel tableLayoutPanel2;
    private TableLayoutPanel tableLayoutPanel3;
    /// <summary>
    /// Level meter fed by SetSignalValue, bounded by SetSignalRange and cleared by
    /// ResetSignalHistory.
    /// </summary>
    private EqualiserControl _signalQualityVibrationControl;

    #endregion
}
