/*
 * Options dialog with graph, FFT, filter and feature tabs, kept in step with an IVibrationSettings
 * object. The constructor subscribes to the settings' change notifications. Later feature changes
 * then flow into the feature tab, and advanced-option changes flow into the three filter-related
 * tabs. LoadOptionsFromVibrationSettings copies in the current values once. The four bool
 * properties only pass through to the feature tab, and nothing in this class writes them back to
 * the settings. Reset loads defaults from a new settings object and raises ResetScalingViews.
 */
using System;
using System.Windows.Forms;
using NoiseVibrationHarshness.VibrationSettings;

namespace NoiseVibrationHarshness.Gui
{
    public partial class VibrationOptions : Form
    {
        private readonly IVibrationSettings _vibrationSettings;
        private Action _resetScalingViews;


        /// <summary>
        /// The settings reference is stored before InitializeComponent, and the initial load runs
        /// last, after every tab has its analyser and advanced options.
        /// </summary>
        internal VibrationOptions(IVibrationSettings vibrationSettings, VibrationAnalyser vibrationAnalyser)
        {
            this._vibrationSettings = vibrationSettings;
            InitializeComponent();
            vibrationSettings.AddAdvancedModeListener(SetAdvancedMode);
            vibrationSettings.AddEnableNvhWizardListener(SetEnableNvhWizard);
            vibrationSettings.AddEnableObdLoggingListener(SetEnableObdLogging);
            vibrationSettings.CalculateRoadSpeedChanged += OnCalculateRoadSpeedChanged;
            vibrationSettings.AdvancedOptions.AdvancedOptionsChanged += OnAdvancedOptionsChanged;

            _FFTOptions.VibrationAnalyser = vibrationAnalyser;
            _FFTOptions.SetAdvancedOptions(vibrationSettings);
            _FFTOptions.VibrationSettings = vibrationSettings;

            _FilterOptions.VibrationAnalyser = vibrationAnalyser;
            _FilterOptions.SetAdvancedOptions(vibrationSettings);
            _FilterOptions.ActiveSettings = vibrationSettings;

            _GraphOptions.VibrationAnalyser = vibrationAnalyser;
            _GraphOptions.SetAdvancedOptions(vibrationSettings);

            LoadOptionsFromVibrationSettings(vibrationSettings);
        }

        public event Action ResetScalingViews
        {
            add { _resetScalingViews += value; }
            remove { _resetScalingViews -= value; }
        }

        public bool AdvancedMode
        {
            get { return _FeatureOptions.AdvancedMode; }
            set { _FeatureOptions.AdvancedMode = value; }
        }

        public bool EnableWizard
        {
            get { return _FeatureOptions.EnableWizard; }
            set { _FeatureOptions.EnableWizard = value; }
        }

        public bool CalculateRoadSpeed
        {
            get { return _FeatureOptions.CalculateRoadSpeed; }
            set { _FeatureOptions.CalculateRoadSpeed = value; }
        }

        public bool EnableObdLogging
        {
            get { return _FeatureOptions.EnableObdLogging; }
            set { _FeatureOptions.EnableObdLogging = value; }
        }

        private void SetEnableObdLogging(bool obdLoggingEnabled)
        {
            EnableObdLogging = obdLoggingEnabled;
        }

        private void OnCalculateRoadSpeedChanged(object sender, EventArgs e)
        {
            CalculateRoadSpeed = _vibrationSettings.CalculateRoadSpeed;
        }

        private void SetEnableNvhWizard(bool enableNvhWizard)
        {
            EnableWizard = enableNvhWizard;
        }

        private void SetAdvancedMode(bool advancedMode)
        {
            AdvancedMode = advancedMode;
        }

        /// <summary>
        /// The same advanced options object is pushed into all three tabs that take it.
        /// </summary>
        private void OnAdvancedOptionsChanged(AdvancedOptions obj)
        {
            _GraphOptions.ResetFilterValues(obj);
            _FFTOptions.ResetFilterValues(obj);
            _FilterOptions.ResetFilterValues(obj);
        }

        private void LoadOptionsFromVibrationSettings(IVibrationSettings settings)
        {
            SetAdvancedMode(settings.AdvancedMode);
            SetEnableNvhWizard(settings.EnableNvhWizard);
            CalculateRoadSpeed = settings.CalculateRoadSpeed;
            SetEnableObdLogging(settings.ObdLoggingEnabled);
            OnAdvancedOptionsChanged(settings.AdvancedOptions);
        }

        /// <summary>
        /// Only sets the dialog result and closes; the chosen values stay readable through the
        /// properties afterwards.
        /// </summary>
        private void OnBtnOkClick(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Builds a new default settings object just to read its values; the stored settings and
        /// their listeners stay on the original object. The event is invoked without a null check,
        /// so a subscriber must be attached before Reset is clicked.
        /// </summary>
        private void onBtnResetClick(object sender, EventArgs e)
        {
            var vibrationSettings = new VibrationSettings.VibrationSettings(new FeaturesLookupBehaviour());
            LoadOptionsFromVibrationSettings(vibrationSettings);
            _resetScalingViews();
        }
    }
}
