/*
 * Hosts the capture-and-analyse screen as a plugin. The Capture button starts a CaptureController.
 * When the controller raises CaptureCompleted, the signals go into the shared StarterTestArgs and
 * StarterTestAnalyser classifies them; both traces and the verdict are then shown. Saving writes
 * those arguments through StarterTestSerializer, and loading reads them back and runs the same
 * analysis, so the verdict shown after a load is computed again from the signals.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MelnoZa.Common;
using Velbebex.Devices;
using BrivaVik.Controls;
using BrivaVik.Signals;
using StarterTest.Analyser;

#pragma warning disable IDE0060 // Remove unused parameter
namespace StarterTest
{
    public class StarterTestForm : MelnoZaPlugin
    {
        private readonly CaptureController _capture;

        private StarterTestArgs _starterTestResults;

        #region Control fields
        private IContainer _components;

        private Button _startButton;

        private Label _resultLabel;

        private StarterTestSignalView _signalView;
        #endregion


        public StarterTestForm(MelnoZaPluginDescriptor pluginDescriptor) : base(pluginDescriptor)
        {
            InitializeComponent();
            _starterTestResults = new StarterTestArgs();

            // ParentForm is null until this control sits inside a form, which is why the Capture
            // button passes ParentForm to Start again.
            _capture = new CaptureController(ParentForm);

            _capture.CaptureCompleted += Capture_OnSignal;
        }

        protected override void StopCollecting()
        {
            // Nothing to do
        }

        /// <summary>
        /// Called from the controller's timer on the UI thread. SetSignals clears the previous
        /// sample arrays so Run uses the new capture. The verdict is then added to EventLog, which
        /// Save writes out.
        /// </summary>
        private void Capture_OnSignal(SignalF voltage, SignalF current)
        {
            _starterTestResults.SetSignals(voltage, current);

            StarterTestAnalyser starterTestAnalyser = new StarterTestAnalyser();
            StarterTestResult result = starterTestAnalyser.Run(_starterTestResults);
            _starterTestResults.EventLog.Add("Analysis Result: " + result);

            DisplayResult(_starterTestResults, result);

            _startButton.Enabled = true;
        }

        private void DisplayResult(StarterTestArgs starterTestResults, StarterTestResult result)
        {
            _signalView.ShowSignals(starterTestResults.BatteryVoltage, starterTestResults.BatteryCurrent);
            _resultLabel.ForeColor = result == StarterTestResult.OK ? Color.Green : Color.Red;
            _resultLabel.Text = result.ToString();
        }

        /// <summary>
        /// The button stays disabled until CaptureCompleted re-enables it. The 0.01 is only used by
        /// the controller's probe setup.
        /// </summary>
        private void _startButton_Click(object sender, EventArgs e)
        {
            _capture.Start(0.01, // 10ms
                ParentForm);

            _startButton.Enabled = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_components != null)
                {
                    _components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            _startButton = new Button();
            _resultLabel = new Label();
            _signalView = new StarterTestSignalView();
            SuspendLayout();
            // 
            // _startButton
            // 
            _startButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            _startButton.Location = new Point(25, 479);
            _startButton.Name = "_startButton";
            _startButton.Size = new Size(75, 23);
            _startButton.TabIndex = 1;
            _startButton.Text = "Capture";
            _startButton.UseVisualStyleBackColor = true;
            _startButton.Click += new EventHandler(_startButton_Click);
            // 
            // _resultLabel
            // 
            _resultLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            _resultLabel.AutoSize = true;
            _resultLabel.Font = new Font("Microsoft Sans Serif", 18F, FontStyle.Bold, GraphicsUnit.Point, 0);
            _resultLabel.Location = new Point(129, 474);
            _resultLabel.Name = "_resultLabel";
            _resultLabel.Size = new Size(20, 29);
            _resultLabel.TabIndex = 2;
            _resultLabel.Text = " ";
            // 
            // _signalView
            // 
            _signalView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _signalView.AutoScale = false;
            _signalView.AutoScaleX = false;
            _signalView.AutoScaleY = false;
            _signalView.BackColor = SystemColors.Window;
            _signalView.BorderStyle = BorderStyle.FixedSingle;
            _signalView.ChannelBackColor = Color.White;
            _signalView.MasterYAxis = 0;
            _signalView.ChannelLayout = default(ChannelLayouts);
            _signalView.GridVisible = true;
            _signalView.Location = new Point(25, 17);
            ((SignalView)_signalView).MasterYAxis = 0;
            _signalView.MouseMode = default(MouseModes);
            _signalView.MouseZooming = ScrollBars.None;
            _signalView.Name = "_signalView";
            _signalView.Padding = new Padding(5);
            _signalView.SelectedRange = null;
            _signalView.ShowXAxis = true;
            _signalView.ShowYAxis = false;
            _signalView.Signal = null;
            _signalView.Size = new Size(716, 438);
            _signalView.TabIndex = 0;
            _signalView.Text = "Starting Test";
            _signalView.XAxisColor = SystemColors.ControlText;
            // 
            // StarterTestForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(_resultLabel);
            Controls.Add(_startButton);
            Controls.Add(_signalView);
            Name = "StarterTestForm";
            Size = new Size(772, 523);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion


        #region Derived members

        public override Control Control => this;

        public override bool ConverterSupported => true;

        public override bool LoadSaveSupported => true;

        public override IConverter Converter
        {
            set => _capture.Converter = value;
        }

        /// <summary>
        /// True once a voltage signal exists, either from a capture or from a loaded file whose
        /// voltage signal had data.
        /// </summary>
        public override bool HasData => _starterTestResults != null && _starterTestResults.BatteryVoltage != null;

        public override SavePdDataFileResult SaveToBinaryWriter(BinaryWriter binaryWriter,
            System.Collections.Generic.Dictionary<string, byte[]> filesToEmbed)
        {
            StarterTestSerializer.Save(binaryWriter, _starterTestResults);
            return SavePdDataFileResult.OperationCompleteSuccessfully;
        }

        public override void LoadFromBinaryReader(BinaryReader br, Version fileVersion,
            AppendedFileDataReader appendedFileDataReader,
            string filename,
            LoadingProgressWindowsRequirements loadingProgressWindowsRequirements)
        {
            // The loaded arguments have no sample arrays, so Run fills them from the loaded
            // signals through Prepare.
            _starterTestResults = StarterTestSerializer.Load(br);

            StarterTestAnalyser starterTestAnalyser = new StarterTestAnalyser();
            StarterTestResult result = starterTestAnalyser.Run(_starterTestResults);

            DisplayResult(_starterTestResults, result);
        }

        #endregion
    }
}
#pragma warning restore IDE0060 // Remove unused parameter
