/*
 * Wizard step that waits for a vehicle diagnostic interface when the chosen tach input needs one;
 * otherwise it passes straight on in the direction the wizard was moving. SetInputType decides
 * which of those two paths OnShowStep takes. The stage registers with the current communication
 * handler as a listener and records each state change. DisplayStatus turns the stored state, the
 * device-enabled flag, the device name and the VIN into status text, colour, an icon, the Next
 * button's enablement and the prompt. While not connected, a one-second timer counts up, and after
 * the set number of ticks a connection-issues hint appears.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using QuavoRix.Windows.Forms;
using MelnoZa.Common.WizardSteps;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Tach;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.Commands;
using Velbebex.Common;
using TSWizards;
using Resources = MelnoZa.Common.Properties.Resources;
using NvhResources = NoiseVibrationHarshness.Properties.Resources;
using StepDirection = TSWizards.BaseWizard.StepDirection;

internal class DiagnosticConnectStage:
    BaseStepNoHelp,
    IMoveToTabNotifier,
    IEnableStateReceiver,
    IVciCommunicationHandlerListener,
    ITachInputSelector,
    IVciCommunicationHandlerChangedListener,
    IVciStateMachineStateListener
{
    /// <summary>
    /// Compared with timer ticks, and the timer interval is 1000 ms, so the hint appears after
    /// about 30 seconds without a status redraw.
    /// </summary>
    private const int TimeoutTimerSeconds = 30;
    private string m_deviceName;
    private int m_ticks;
    /// <summary>
    /// Stored even while the stage is hidden, so OnShowStep and the device-name change can redraw
    /// from the latest state.
    /// </summary>
    private VciStateMachineState m_vciStateMachineState;
    private bool m_isDeviceNeeded;
    /// <summary>
    /// Set only through SetDeviceEnabled. Until EnableVci is called it stays false, and the status
    /// shows the disabled message whatever the interface state is.
    /// </summary>
    private bool m_isDeviceConnected;
    private string m_vin;
    private Velbebex.Automotive.OBD.VciCommunicationHandler m_vciCommunicationHandler;

    public event MethodInvoker UiRefreshRequested;
    public event Action StepShown;
    public event Action<bool> ConnectionStateChanged;
    public event Action<NoiseVibrationHarshness.Gui.NVHTab> MoveToTab;
    public event EventHandler ConnectRequested;

    /// <summary>
    /// Null when the stage has no wizard or the wizard is not a VibrationWizard, which is why
    /// callers use null-conditional calls.
    /// </summary>
    public ITachController TachController
    {
        get
        {
            return (this.Wizard as VibrationWizard)?.GetTachController();
        }
    }

    /// <summary>
    /// Detaches from the old handler before attaching to the new one, so the stage never listens to
    /// two handlers at once. Passing null only detaches.
    /// </summary>
    public void OnVciCommunicationHandlerChanged(VciCommunicationHandler handler)
    {
        if (m_vciCommunicationHandler != null)
        {
            m_vciCommunicationHandler.RemoveEvents(this);
            m_vciCommunicationHandler.RemoveVciStatusListener(this);
        }

        m_vciCommunicationHandler = handler;

        if (m_vciCommunicationHandler != null)
        {
            m_vciCommunicationHandler.AddObdiiListener(this);
            m_vciCommunicationHandler.AddVciStatusListener(this);
        }
    }

    public void InvokeMoveToTabEvent(NVHTab n)
    {
        MoveToTab?.Invoke(n);
    }

    public void SetEnabled(bool isEnabled)
    {
        _lblPromptNext.Visible = isEnabled;
    }

    /// <summary>
    /// Redraws right away, even while hidden, so the device name shown in the status text stays
    /// current.
    /// </summary>
    public void VciDeviceNameChanged(string name)
    {
        m_deviceName = name;
        DisplayStatus(m_vciStateMachineState);
    }

    /// <summary>
    /// Marshalled to the UI thread. The VIN is kept so DisplayConnected can show it again when the
    /// connection becomes active. A null or empty VIN shows the not-found message.
    /// </summary>
    public void VehicleIdentificationNumberChanged(string vin)
    {
        this.ExecuteOnUiThread(() =>
        {
            m_vin = vin;                
            _lblVin.Text = string.IsNullOrEmpty(vin) ? NvhResources.VinNotFoundMessage : vin;
        });
    }

    public void NewPidValueReceived(IObdiiPidLowerRequest pidValue)
    { /* Not used */ }

    public void NewLiveEditingPidValueReceived(IObdiiPidLowerRequest pidValue)
    { /* Not used */ }

    /// <summary>
    /// The state is always stored, but it is drawn only while the stage is visible. OnShowStep
    /// redraws from the stored value when the stage appears.
    /// </summary>
    public void VciStateMachineStateChanged(VciStateMachineState vciState)
    {
        m_vciStateMachineState = vciState;

        if (IsVisible)
        {
            DisplayStatus(vciState);
        }
    }

    public void CapturingListUpdated()
    { /* Not used */ }

    /// <summary>
    /// Read by OnShowStep to choose between waiting for the device and passing straight through.
    /// </summary>
    public void SetInputType(TachInputTypes source)
    {
        m_isDeviceNeeded = source.UsesVehicleCommunicationInterface();
    }

    public void EnableVci()
    {
        SetDeviceEnabled(true);
    }
    #region Stage Events ////////////////////////////////////////////////////
    protected override void OnShowStep(ShowStepEventArgs e)
    {
        base.OnShowStep(e);
        StepShown.Invoke();

        var direction = e.Direction;

        if (m_isDeviceNeeded)
        {
            InvokeMoveToTabEvent(NVHTab.Setup);

            Tracer.WriteLine(TraceLevel.Info, "Loading DiagnosticConnectStage",true);

            // Are we returning to this stage?
            if (direction == StepDirection.Next && VciCommunicationHandler.IsVehicleConnected(m_vciStateMachineState))
            {
                // On the finish step the wizard is not advanced automatically, so the user stays
                // here.
                if (!IsFinishStep)
                {
                    // Moving forward into the stage with the vehicle already connected skips the
                    // stage entirely.
                    Wizard.MoveNext();    //  skip DiagnosticConnectStage
                }
            }
            else
            {
                // Disconnecting before connecting makes every visit start a fresh connection
                // attempt. Status is then drawn from the stored state until new state changes
                // arrive.
                this.TachController?.DisconnectVci();
                this.TachController?.ConnectVci();
                this.ConnectRequested?.Invoke(this, EventArgs.Empty);
                this.DisplayStatus(m_vciStateMachineState);
            }
        }
        else // No Device needed
        {
            HandleNoDeviceNeeded(direction);
        }
    }

    protected override void OnBack()
    {
        // Drops the interface and forces the stored state back to Searching. A later visit
        // therefore starts from a searching display, not a stale connected one.
        Tracer.WriteLine(TraceLevel.Info, "Unloading DiagnosticConnectStage.", true);
        this.TachController?.DisconnectVci();
        this.VciStateMachineStateChanged(VciStateMachineState.Searching);
        this.RaiseUiRefreshRequested();
        base.OnBack();
    }

    public DiagnosticConnectStage()
    {
        InitializeComponent();
        SetTitle();
    }
    #endregion //////////////////////////////////////////////////////////////

    // --------------------------------
    #region Methods /////////////////////////////////////////////////////////
    private void SetTitle()
    {
        // The connection-issues label's own resource text is used as the format template. Its
        // placeholder is filled once here, from the constructor.
        string str = Resources.scan_tool_string;
        _title.Text = string.Format(Resources.Connect_a_supported_diagnostic_device, str);
        _lblConnectionIssues.Text = string.Format(_lblConnectionIssues.Text, str);
    }

    /// <summary>
    /// Any direction other than Next moves back, so a step that is not needed is passed in the
    /// direction of travel.
    /// </summary>
    private void HandleNoDeviceNeeded(StepDirection direction)
    {
        switch (direction)
        {                
            case StepDirection.Next:
                Wizard.MoveNext();
                break;
            default:
                Wizard.MoveBack();
                break;
        }
    }

    private void RaiseUiRefreshRequested()
    {
        UiRefreshRequested?.Invoke();
    }

    /// <summary>
    /// Next is enabled when the connection is active or the device is disabled. For example, with
    /// the device enabled and still searching, Next stays disabled and the marquee bar shows. Every
    /// call also restarts the timeout count.
    /// </summary>
    private void DisplayConnected(bool active)
    {
        this.ExecuteOnUiThread(() =>
        {
            _lblConnectionStatus.Text = active ? m_deviceName + " " + NvhResources.DiagnosticDeviceFound : NvhResources.SearchingForDiagnosticProgress;

            if (Wizard != null)
            {
                Wizard.NextEnabled = active || !m_isDeviceConnected;
            }

            if (active)
            {
                _lblVin.Text = string.IsNullOrEmpty(m_vin) ? NvhResources.VinNotFoundMessage : m_vin;
            }
            else
            {
                _lblVin.Text = NvhResources.VinNotFoundMessage;
            }

            _progressDiagnostic.Visible = !active && m_isDeviceConnected;
            _pbxDiagnosticConnected.Image = active ? NvhResources.CheckIcon : NvhResources.CrossIcon;
            SetEnabled(active);
            ResetTimeoutTimer(active);
        });
    }

    /// <summary>
    /// Active requires both a connected vehicle state and an enabled device. States not listed keep
    /// the not-detected text. A disabled device shows the disabled message in red whatever the
    /// state.
    /// </summary>
    private void DisplayStatus(VciStateMachineState vciState)
    {
        this.ExecuteOnUiThread(() =>
        {
            var s = NvhResources.DiagnosticDeviceNotDetected;
            bool active = VciCommunicationHandler.IsVehicleConnected(vciState) && m_isDeviceConnected;

            if (m_isDeviceConnected)
            {
                switch (vciState)
                {
                    case VciStateMachineState.Searching:
                        var d = Resources.scan_tool_string;
                        s = NvhResources.ScanToolConnecting + " " + d;
                        break;

                    case VciStateMachineState.DeviceConnected:
                        s = m_deviceName + " " + NvhResources.DiagnosticDeviceConnecting;
                        break;

                    case VciStateMachineState.DetectingEcus:
                        s = m_deviceName + " " + NvhResources.DiagnosticDeviceDetectingEcus;
                        break;

                    case VciStateMachineState.DetectingPids:
                        s = m_deviceName + " " + NvhResources.DiagnosticDeviceDetectingPids;
                        break;

                    case VciStateMachineState.AcquiringVin:
                        s = m_deviceName + " " + NvhResources.DiagnosticDeviceAcquiringVin;
                        break;

                    case VciStateMachineState.Connected:
                        s = m_deviceName + " " + NvhResources.DiagnosticDeviceFound;
                        break;

                    default:
                        break;
                }
            }
            else
            {
                s = Resources.DiagnosticConnectStage_DisplayStatus_Diagnostic_Device_Disabled;
            }

            var c = active ? Color.Green : Color.Red;

            _lblDiagnosticDetected.Text = s;
            _lblDiagnosticDetected.ForeColor = c;

            DisplayConnected(active);
        });
    }

    /// <summary>
    /// Each redraw restarts the count at zero and hides the hint, so any state change while
    /// searching restarts the 30-tick wait. The timer runs only while not active.
    /// </summary>
    private void ResetTimeoutTimer(bool active)
    {
        m_ticks = 0;
        _timer1.Enabled = !active;
        _lblConnectionIssues.Visible = false;
    }

    /// <summary>
    /// The flag is set before the redraw so DisplayStatus sees the new value, and listeners are
    /// told afterwards.
    /// </summary>
    private void SetDeviceEnabled(bool enabled)
    {
        m_isDeviceConnected = enabled;
        DisplayStatus(m_vciStateMachineState);
        ConnectionStateChanged?.Invoke(enabled);
    }

    /// <summary>
    /// Once the count reaches the limit, the timer stops and the hint stays visible until the next
    /// redraw hides it.
    /// </summary>
    private void _timer1_Tick(object sender, EventArgs e)
    {
        m_ticks = m_ticks + 1;

        if (m_ticks >= TimeoutTimerSeconds)
        {
            _timer1.Enabled = false;
            _lblConnectionIssues.Visible = true;
        }
    }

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
    #endregion /////////////////////////////////////////////////////////////

    // --------------------------------
    #region Windows Form Designer generated code ////////////////////////////
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiagnosticConnectStage));
        this._lblDiagnosticDetected = new System.Windows.Forms.Label();
        this._lblVinTitle = new System.Windows.Forms.Label();
        this._pbxDiagnosticConnected = new System.Windows.Forms.PictureBox();
        this._progressDiagnostic = new System.Windows.Forms.ProgressBar();
        this._lblConnectionStatus = new System.Windows.Forms.Label();
        this._lblVin = new System.Windows.Forms.Label();
        this._title = new System.Windows.Forms.Label();
        this._lblPromptNext = new System.Windows.Forms.Label();
        this._timer1 = new System.Windows.Forms.Timer(this.components);
        this._lblConnectionIssues = new System.Windows.Forms.Label();
        ((System.ComponentModel.ISupportInitialize)(this._pbxDiagnosticConnected)).BeginInit();
        this.SuspendLayout();
        // 
        // Description
        // 
        resources.ApplyResources(this.Description, "Description");
        // 
        // _lblDiagnosticDetected
        // 
        resources.ApplyResources(this._lblDiagnosticDetected, "_lblDiagnosticDetected");
        this._lblDiagnosticDetected.ForeColor = System.Drawing.Color.Red;
        this._lblDiagnosticDetected.Name = "_lblDiagnosticDetected";
        // 
        // _lblVinTitle
        // 
        resources.ApplyResources(this._lblVinTitle, "_lblVinTitle");
        this._lblVinTitle.Name = "_lblVinTitle";
        // 
        // _pbxDiagnosticConnected
        // 
        this._pbxDiagnosticConnected.Image = global::NoiseVibrationHarshness.Properties.Resources.CrossIcon;
        resources.ApplyResources(this._pbxDiagnosticConnected, "_pbxDiagnosticConnected");
        this._pbxDiagnosticConnected.Name = "_pbxDiagnosticConnected";
        this._pbxDiagnosticConnected.TabStop = false;
        // 
        // _progressDiagnostic
        // 
        resources.ApplyResources(this._progressDiagnostic, "_progressDiagnostic");
        this._progressDiagnostic.MarqueeAnimationSpeed = 25;
        this._progressDiagnostic.Name = "_progressDiagnostic";
        this._progressDiagnostic.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
        // 
        // _lblConnectionStatus
        // 
        resources.ApplyResources(this._lblConnectionStatus, "_lblConnectionStatus");
        this._lblConnectionStatus.Name = "_lblConnectionStatus";
        // 
        // _lblVin
        // 
        resources.ApplyResources(this._lblVin, "_lblVin");
        this._lblVin.Name = "_lblVin";
        // 
        // _title
        // 
        resources.ApplyResources(this._title, "_title");
        this._title.Name = "_title";
        // 
        // _lblPromptNext
        // 
        resources.ApplyResources(this._lblPromptNext, "_lblPromptNext");
        this._lblPromptNext.Name = "_lblPromptNext";
        // 
        // _timer1
        // 
        this._timer1.Interval = 1000;
        this._timer1.Tick += new System.EventHandler(this._timer1_Tick);
        // 
        // _lblConnectionIssues
        // 
        resources.ApplyResources(this._lblConnectionIssues, "_lblConnectionIssues");
        this._lblConnectionIssues.Name = "_lblConnectionIssues";
        // 
        // DiagnosticConnectStage
        // 
        this.Controls.Add(this._lblConnectionIssues);
        this.Controls.Add(this._lblPromptNext);
        this.Controls.Add(this._title);
        this.Controls.Add(this._lblVin);
        this.Controls.Add(this._lblConnectionStatus);
        this.Controls.Add(this._progressDiagnostic);
        this.Controls.Add(this._pbxDiagnosticConnected);
        this.Controls.Add(this._lblVinTitle);
        this.Controls.Add(this._lblDiagnosticDetected);
        this.Name = "DiagnosticConnectStage";
        resources.ApplyResources(this, "$this");
        this.Controls.SetChildIndex(this.Description, 0);
        this.Controls.SetChildIndex(this._lblDiagnosticDetected, 0);
        this.Controls.SetChildIndex(this._lblVinTitle, 0);
        this.Controls.SetChildIndex(this._pbxDiagnosticConnected, 0);
        this.Controls.SetChildIndex(this._progressDiagnostic, 0);
        this.Controls.SetChildIndex(this._lblConnectionStatus, 0);
        this.Controls.SetChildIndex(this._lblVin, 0);
        this.Controls.SetChildIndex(this._title, 0);
        this.Controls.SetChildIndex(this._lblPromptNext, 0);
        this.Controls.SetChildIndex(this._lblConnectionIssues, 0);
        ((System.ComponentModel.ISupportInitialize)(this._pbxDiagnosticConnected)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label _lblDiagnosticDetected;
    private System.Windows.Forms.Label _lblVinTitle;
    private System.Windows.Forms.PictureBox _pbxDiagnosticConnected;
    private System.Windows.Forms.ProgressBar _progressDiagnostic;
    private System.Windows.Forms.Label _lblConnectionStatus;
    private System.Windows.Forms.Label _lblVin;
    private System.Windows.Forms.Label _title;
    private System.Windows.Forms.Label _lblPromptNext;
    /// <summary>
    /// One-second tick source for the connection timeout, owned by the component container.
    /// </summary>
    private System.Windows.Forms.Timer _timer1;
    private Label _lblConnectionIssues;

    #endregion //////////////////////////////////////////////////////////////
}
