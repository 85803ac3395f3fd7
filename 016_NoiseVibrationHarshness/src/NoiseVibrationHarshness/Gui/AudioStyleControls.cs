/*
 * A toolstrip user control for capture, gear, marker and playback actions, plus readouts for RPM,
 * road speed, gear and an over-range warning. Most button events forward subscriptions straight to
 * the underlying button's Click. UpdatePlaybackButtonEnabledState derives enabled and visible
 * state from four capture flags. The display setters run their UI work inside ExecuteOnUiThread.
 * Gear visibility comes from two flags that RefreshGearVisibility combines, and the last road
 * speed shown is cached so it can be redrawn in other units.
 */
#region Using Directives

using QuavoRix.Windows.Forms;

using System;
using System.Windows.Forms;

using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.VibrationSettings;

#endregion

namespace NoiseVibrationHarshness.Gui
{
    public partial class AudioStyleControls : UserControl
    {
        // Private Members

        private bool _gearTooHigh;
        /// <summary>
        /// Set by SetCapturing. While true, RefreshGearVisibility hides the gear label, the current
        /// gear readout and both gear buttons.
        /// </summary>
        private bool _hideGearIndicator;
        private IVibrationSettings _vibrationSettings;
        /// <summary>
        /// Null until DisplayRoadSpeed first runs. It then holds the speed currently shown, which
        /// is used to skip redundant text updates and as the source for unit conversion.
        /// </summary>
        private VehicleSpeed? _vehicleSpeed;

        // Public Constructors

        public AudioStyleControls()
        {
            // Creates the buttons that the event accessors below attach to, so it must run before
            // any subscription.
            InitializeComponent();
        }

        // Public Events

        public event EventHandler RewindButtonClicked
        {
            // These events keep no handler list of their own. Handlers are attached directly to
            // the button's Click, so the sender they receive is the ToolStripButton, not this
            // control.
            add => _toolStripButtonPlaybackBack.Click += value;
            remove => _toolStripButtonPlaybackBack.Click -= value;
        }

        public event EventHandler PlayBackwardsButtonClicked
        {
            add => _toolStripButtonPlayBackwards.Click += value;
            remove => _toolStripButtonPlayBackwards.Click -= value;
        }

        public event EventHandler StopPlaybackButtonClicked
        {
            add => _toolStripButtonPlaybackStop.Click += value;
            remove => _toolStripButtonPlaybackStop.Click -= value;
        }

        public event EventHandler PlayButtonClicked
        {
            add => _toolStripButtonPlayForwards.Click += value;
            remove => _toolStripButtonPlayForwards.Click -= value;
        }

        public event EventHandler FastForwardButtonClicked
        {
            add => _toolStripButtonFastForward.Click += value;
            remove => _toolStripButtonFastForward.Click -= value;
        }

        public event EventHandler StepForwardButtonClicked
        {
            add => _toolStripButtonStepForward.Click += value;
            remove => _toolStripButtonStepForward.Click -= value;
        }

        public event EventHandler StepBackwardButtonClicked
        {
            add => _toolStripButtonStepBack.Click += value;
            remove => _toolStripButtonStepBack.Click -= value;
        }

        public event EventHandler StartCaptureClick
        {
            add => _toolstripButtonStart.Click += value;
            remove => _toolstripButtonStart.Click -= value;
        }

        public event EventHandler StopCaptureClick
        {
            add => _toolStripButtonStop.Click += value;
            remove => _toolStripButtonStop.Click -= value;
        }

        public event EventHandler ResetCaptureClick
        {
            add => _toolStripButtonReset.Click += value;
            remove => _toolStripButtonReset.Click -= value;
        }

        public event EventHandler GearUpClick
        {
            add => _toolStripButtonUpGear.Click += value;
            remove => _toolStripButtonUpGear.Click -= value;
        }

        public event EventHandler GearDownClick
        {
            add => _toolStripButtonDownGear.Click += value;
            remove => _toolStripButtonDownGear.Click -= value;
        }

        public event EventHandler PlaceMarkerClick
        {
            add => _toolStripButtonPlaceMarker.Click += value;
            remove => _toolStripButtonPlaceMarker.Click -= value;
        }

        public event EventHandler ScrollMarkerBackClick
        {
            add => _toolStripButtonScrollBackMarker.Click += value;
            remove => _toolStripButtonScrollBackMarker.Click -= value;
        }

        public event EventHandler ScrollMarkerForwardClick
        {
            add => _toolStripButtonScrollForwardMarker.Click += value;
            remove => _toolStripButtonScrollForwardMarker.Click -= value;
        }

        public event EventHandler ChannelInfoClick
        {
            add => _toolStripButtonChannelInfo.Click += value;
            remove => _toolStripButtonChannelInfo.Click -= value;
        }

        /// <summary>
        /// Unlike the forwarding events, this one is raised by OnRoadSpeedButtonClick with this
        /// control as the sender.
        /// </summary>
        public event EventHandler RoadSpeedButtonClick;

        // Public Methods

        public void UpdatePlaybackButtonEnabledState(
            bool deviceConnected,
            bool capturing,
            bool dataCaptured,
            bool resetRequired)
        {
            // Playback and marker scrolling are only possible when recorded data exists and no
            // capture is running. For example, capturing=true with dataCaptured=true disables them
            // all.
            var buttonStatesEnabled = !capturing && dataCaptured;

            this._toolStripButtonScrollBackMarker.Enabled = buttonStatesEnabled;
            this._toolStripButtonScrollForwardMarker.Enabled = buttonStatesEnabled;
            _toolStripButtonPlaybackBack.Enabled = buttonStatesEnabled;
            _toolStripButtonPlayBackwards.Enabled = buttonStatesEnabled;
            _toolStripButtonPlaybackStop.Enabled = buttonStatesEnabled;
            _toolStripButtonPlayForwards.Enabled = buttonStatesEnabled;
            _toolStripButtonFastForward.Enabled = buttonStatesEnabled;
            this._toolStripButtonStepBack.Enabled = buttonStatesEnabled;
            this._toolStripButtonStepForward.Enabled = buttonStatesEnabled;
            // Reset needs both a device and data, while Start and Stop need only a connected
            // device.
            this._toolStripButtonReset.Enabled = deviceConnected && dataCaptured;
            this._toolStripButtonStop.Enabled = deviceConnected;
            this._toolstripButtonStart.Enabled = deviceConnected;

            // Start and Stop are never both visible: capturing shows Stop, otherwise Start.
            this._toolstripButtonStart.Visible = !capturing;
            this._toolStripButtonStop.Visible = capturing;
            // Markers can be placed on a live capture or on already captured data.
            this._toolStripButtonPlaceMarker.Enabled = capturing || dataCaptured;

            // dataCaptured=true with resetRequired=false gives the resume text. Any other
            // combination gives the start text, and the same string is used for both the label and
            // the tooltip.
            _toolstripButtonStart.Text =
                _toolstripButtonStart.ToolTipText =
                dataCaptured && !resetRequired
                    ? MelnoZa.Common.Properties.Resources.AudioStyleControls_UpdatePlaybackButtonEnabledState_Resume_Recording
                    : MelnoZa.Common.Properties.Resources.AudioStyleControls_UpdatePlaybackButtonEnabledState_Start_Recording;
        }

        public void SetOverVoltage(int channelIndex)
        {
            this.ExecuteOnUiThread(() =>
            {
                // channelIndex is one-based, and zero or below hides the warning. For example, 1
                // gives "Over Range A" and 3 gives "Over Range C".
                _toolStripButtonOverRange.Visible = channelIndex > 0;
                _toolStripButtonOverRange.Text =
                    channelIndex > 0
                        ? "Over Range " + ((char)('A' + (channelIndex - 1))).ToString()
                        : string.Empty;
            });
        }

        public void DisplayRoadSpeed(VehicleSpeed speed)
        {
            this.ExecuteOnUiThread(() =>
            {
                // The text is rewritten only when there is no cached speed or the new one differs
                // under VehicleSpeed's != operator.
                if (!_vehicleSpeed.HasValue || _vehicleSpeed.Value != speed)
                {
                    _vehicleSpeed = speed;
                    _toolStripRoadSpeedButton.Text = speed.ToString();
                }
            });
        }

        public void UpdateDisplayedRoadSpeedUnits(BrivaVik.Units.UnitBase newUnits)
        {
            this.ExecuteOnUiThread(() =>
            {
                if (this._vehicleSpeed.HasValue)
                {
                    var localVehicleSpeed = this._vehicleSpeed.Value;
                    // Both unit checks run independently. If newUnits matches neither, the display
                    // and cache stay unchanged. A match re-enters DisplayRoadSpeed, which also
                    // replaces the cache with the converted value.
                    if (newUnits.AreKilometersPerHour())
                    {
                        this.DisplayRoadSpeed(localVehicleSpeed.AsKilometersPerHour);
                    }

                    if (newUnits.AreMilesPerHour())
                    {
                        this.DisplayRoadSpeed(localVehicleSpeed.AsMilesPerHour);
                    }
                }
                else
                {
                    // With no speed shown yet, a zero speed in the new units is displayed. This
                    // also seeds the cache, so later unit changes have something to convert.
                    this.DisplayRoadSpeed(new VehicleSpeed(0, newUnits));
                }
            });
        }

        public void SetRpm(double rpm)
        {
            this.ExecuteOnUiThread(() =>
            {
                // The "0" format rounds to a whole number, so 1234.6 shows as "1235 RPM".
                _toolStripLabelRpm.Text = $"{rpm:0} RPM";
            });
        }

        // Internal Methods

        internal void SetGearDisplay(int gearIndex) =>
            this.ExecuteOnUiThread(
                () => _toolStripLabelCurrentGear.Text = SignalViewGearChange.GetName(gearIndex));

        /// <summary>
        /// Each setter stores only its own flag and then recomputes visibility from both flags, so
        /// neither setting overwrites the other.
        /// </summary>
        internal void SetCapturing(bool value)
        {
            this._hideGearIndicator = value;
            this.RefreshGearVisibility();
        }

        internal void SetGearLocked(bool value)
        {
            this._gearTooHigh = value;
            this.RefreshGearVisibility();
        }

        internal void RefreshGearVisibility() => this.ExecuteOnUiThread(() =>
        {
            // The labels depend only on the hide flag, while the up and down buttons also need the
            // gear not locked. For example, hide=false with gearTooHigh=true shows the labels but
            // hides the buttons.
            var enableImmediateGear = !_gearTooHigh;
            this._toolStripLabelGear.Visible = !_hideGearIndicator;
            this._toolStripLabelCurrentGear.Visible = !_hideGearIndicator;
            this._toolStripButtonDownGear.Visible = !_hideGearIndicator && enableImmediateGear;
            this._toolStripButtonUpGear.Visible = !_hideGearIndicator && enableImmediateGear;
        });

        internal void SetVibrationSettings(IVibrationSettings vibrationSettings) =>
            _vibrationSettings = vibrationSettings;

        /// <summary>
        /// Protected virtual, so a subclass can intercept the click before or instead of raising
        /// RoadSpeedButtonClick.
        /// </summary>
        protected virtual void OnRoadSpeedButtonClick(EventArgs e) =>
            RoadSpeedButtonClick?.Invoke(this, e);

        /// <summary>
        /// This handler is wired to the road speed button's Click in InitializeComponent. It drops
        /// the original sender and args and raises RoadSpeedButtonClick with EventArgs.Empty.
        /// </summary>
        private void OnRoadSpeedButtonClick(object sender, EventArgs e) =>
            this.OnRoadSpeedButtonClick(EventArgs.Empty);
    }
}
