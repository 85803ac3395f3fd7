/*
 * Builds a five-step wizard: connect, accelerometer mounting, vibration signal, optical sensor and
 * weight description, shown in that order. The wizard wires the caller's device controller to its
 * steps. Min/max updates feed the vibration step's signal-quality display. Each capture feeds the
 * optical step's square-wave check, which also enables or disables Next. Converter changes from
 * the plug-in are pushed to both the controller and the connect step. All these subscriptions are
 * made in the constructor and removed in Dispose, so the wizard leaves no handlers behind.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MelnoZa.Common;
using MelnoZa.Common.Capture;
using MelnoZa.Common.Security;
using MelnoZa.Common.WizardSteps;
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.Properties;
using TSWizards;
using Velbebex.Devices;
using BrivaVik.Signals;

namespace PropshaftBalancing.Wizard
{
    /// <summary>
    /// Guided setup before a balance (feature PropshaftWizard): scope connected and licensed,
    /// accelerometer mounted and giving a signal, optical sensor connected and seeing the reflective
    /// strip, and the weights the chosen config uses. The device controller is the caller's; the
    /// wizard hands it the plug-in's converter and reads its captures.
    /// </summary>
    public class BalanceSetupWizard : BaseWizard
    {
        /// <summary>
        /// May be null. Converter changes are then not followed, and the controller keeps whatever
        /// converter it already had.
        /// </summary>
        private readonly IConverterChanged _plugin;
        private readonly BaseDeviceController _controller;
        private readonly PSConnectStage _connectStage = new PSConnectStage("propshaft balancing") { Name = "Connect" };
        private readonly MountAccelerometerStage _mountStage = new MountAccelerometerStage { Name = "MountAccelerometer" };
        private readonly SensorSignalStrengthStage _vibrationStage = new SensorSignalStrengthStage { Name = "Vibration" };
        private readonly OptoStage _optoStage;
        private readonly WeightDescriptionStage _weightStage;

        public BalanceSetupWizard(IConverterChanged plugin, IBalanceConfig config, BaseDeviceController deviceController)
        {
            _plugin = plugin;
            _controller = deviceController;
            // Built in the constructor because it needs the controller, and before the NewData
            // subscription below, which points at its handler.
            _optoStage = new OptoStage(deviceController) { Name = "Opto" };
            _weightStage = new WeightDescriptionStage(config) { Name = "Weights" };
            Text = Resources.PropshaftPluginDescriptorDefaultTitle;
            Size = new Size(640, 480);
            StartPosition = FormStartPosition.CenterParent;
            // The array order is the order in which the steps are shown.
            this.InitializeWizardSteps(new BaseStep[] { _connectStage, _mountStage, _vibrationStage, _optoStage, _weightStage }, Resources.PropshaftPluginDescriptorDefaultTitle);

            _controller.NewMinMax += OnNewMinMax;
            _controller.NewData += _optoStage.OnNewData;
            if (_plugin != null)
            {
                _plugin.ConverterChanged += OnConverterChanged;
            }
        }

        /// <summary>
        /// Keeps the connect step and the controller on the plug-in's current converter.
        /// </summary>
        private void OnConverterChanged(IConverter converter)
        {
            // Both must be updated together: the optical step reads the channel letter from the
            // controller's converter, while the connect step keeps its own copy.
            _controller.Converter = converter;
            _connectStage.Converter = converter;
        }

        /// <summary>
        /// The range is forwarded as received, and the vibration step alone decides what quality it
        /// shows.
        /// </summary>
        private void OnNewMinMax(double min, double max)
        {
            _vibrationStage.SetVibrationSignalQuality(min, max);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Undoes the constructor's subscriptions one for one; a handler left attached
                // would let the controller keep calling into this wizard's steps after disposal.
                if (_plugin != null)
                {
                    _plugin.ConverterChanged -= OnConverterChanged;
                }
                _controller.NewMinMax -= OnNewMinMax;
                _controller.NewData -= _optoStage.OnNewData;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// A picture with its caption under it, the layout every step of this wizard uses.
        /// </summary>
        private static Control ImageWithText(Image image, Label caption)
        {
            // Row 0 takes all leftover height for the zoomed picture, and row 1 sizes to the
            // caption, so the caption keeps its full height.
            var panel = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, RowCount = 2 };
            panel.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            panel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            panel.Controls.Add(new PictureBox { Image = image, Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom }, 0, 0);
            // The caller's label is changed in place: its AutoSize is switched on.
            caption.AutoSize = true;
            panel.Controls.Add(caption, 0, 1);
            return panel;
        }

        /// <summary>
        /// Where the accelerometer goes: on a hose clamp round the shaft, or on the pinion flange
        /// (differential).
        /// </summary>
        private sealed class MountAccelerometerStage : BaseStepNoHelp
        {
            /// <summary>
            /// Hose clamp starts checked, so the first image shown is the hose-clamp picture.
            /// </summary>
            private readonly RadioButton _hoseClamp = new RadioButton { Text = Resources.MountAccelerometerHoseClampOption, AutoSize = true, Checked = true };
            private readonly RadioButton _pinionFlange = new RadioButton { Text = Resources.MountAccelerometerPinionFlangeOption, AutoSize = true };
            private readonly PictureBox _picture = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom };

            public MountAccelerometerStage()
            {
                var options = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
                options.Controls.AddRange(new Control[] { _hoseClamp, _pinionFlange });
                Controls.Add(_picture);
                Controls.Add(options);
                // Docking is laid out from the back of the z-order. Bringing the fill-docked
                // picture to the front sizes it after the bottom-docked options, so it takes only
                // the space left over.
                _picture.BringToFront();
                // One handler is enough: the two radio buttons share a container, so checking
                // either one changes the hose clamp's Checked state.
                _hoseClamp.CheckedChanged += (s, e) => ShowOption();
                ShowOption();
            }

            private void ShowOption()
            {
                _picture.Image = _hoseClamp.Checked ? Resources.BalancingMountAccelerometerImage : Resources.DifferentialMountAccelerometer;
            }
        }

        /// <summary>
        /// Asks for the optical sensor on the channel the BalancingChannelSetup feature gives the
        /// strobe ('S'), and shows whether the captures hold its square wave.
        /// </summary>
        private sealed class OptoStage : BaseStepNoHelp
        {
            private readonly BaseDeviceController _controller;
            private readonly SquareWaveDetector _detector = new SquareWaveDetector();
            private readonly Label _prompt = new Label();
            private readonly Label _status = new Label { AutoSize = true, ImageAlign = ContentAlignment.MiddleLeft, TextAlign = ContentAlignment.MiddleRight };
            private bool _detected;

            public OptoStage(BaseDeviceController controller)
            {
                _controller = controller;
                Controls.Add(ImageWithText(Resources.ChannelDOptoConnectionImage, _prompt));
                _status.Dock = DockStyle.Bottom;
                Controls.Add(_status);
                ShowDetected(false);
            }

            /// <summary>
            /// Recomputed every time the step is shown, since the converter can change in between.
            /// </summary>
            protected override void OnShowStep(ShowStepEventArgs e)
            {
                base.OnShowStep(e);
                IConverter converter = _controller.Converter;
                // The index is -1 when there is no converter, and the prompt shows any negative
                // index as "?". Index 0 shows "A" and index 3 shows "D".
                int index = converter == null ? -1
                    : new ChannelConfiguration<ChannelConfigurationBehaviour>(new ChannelConfigurationBehaviour(FeaturesLookup.GetInstance().GetFeature("BalancingChannelSetup"), converter)).GetChannelIndex('S');
                _prompt.Text = string.Format(Resources.OptoConnectChannelXPrompt, index < 0 ? "?" : ((char)('A' + index)).ToString());
                // Reapplies the last detection result now that the step is visible, so Next
                // matches it as soon as the step opens.
                ShowDetected(_detected);
            }

            internal void OnNewData(SignalF vibration, SignalF vibration2, SignalF opto)
            {
                // Detection runs on the calling thread, and only the display update is passed to
                // the UI thread through BeginInvoke. Results that arrive before the handle exists
                // are dropped.
                bool detected = _detector.IsSquareWavePresent(opto);
                if (IsHandleCreated)
                {
                    BeginInvoke(new MethodInvoker(() => ShowDetected(detected)));
                }
            }

            private void ShowDetected(bool detected)
            {
                _detected = detected;
                _status.Text = detected ? Resources.OptoSignalDetected : Resources.OptoSignalNotDetected;
                _status.Image = detected ? Resources.CheckIcon : Resources.CrossIcon;
                // Next is enabled or disabled only while this step is showing, so captures
                // arriving on other steps leave their button alone. The stored result is applied
                // the next time this step is shown.
                if (IsVisible && Wizard != null)
                {
                    Wizard.NextEnabled = detected;
                }
            }
        }

        /// <summary>
        /// Lists the weights the chosen config balances with, with the picture of its weight style.
        /// </summary>
        private sealed class WeightDescriptionStage : BaseStepNoHelp
        {
            public WeightDescriptionStage(IBalanceConfig config)
            {
                // Example: weights 5 and 0.5 give the line "5.0g; 0.5g", with the current
                // culture's decimal separator. A null weight list gives an empty line.
                var text = config.Description + Environment.NewLine
                    + string.Join("; ", (config.AvailableWeights ?? new double[0]).Select(w => w.ToString("#0.0g"))) + Environment.NewLine
                    + Resources.WeightDescriptionLocalisationNote;
                // A nut-placement config always gets the bolt picture, whatever its WeightStyle.
                // Otherwise Jubilee picks the hose-clamp picture, and every other style picks the
                // grey retainer.
                Image image = config is INutPlacementBalanceConfig ? Resources.NoOfBoltsImage
                    : config.WeightStyle == WeightStyle.Jubilee ? Resources.HoseClampImage
                    : Resources.GreyRetainerImage;
                Controls.Add(ImageWithText(image, new Label { Text = text }));
            }
        }
    }
}
