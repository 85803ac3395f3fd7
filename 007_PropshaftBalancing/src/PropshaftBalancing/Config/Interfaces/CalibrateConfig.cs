/*
 * Wraps a strobe configuration for a calibration run. Nearly every member, including
 * PropertyChanged subscriptions, reads and writes the wrapped config. NumberingDirection is fixed
 * at Clockwise and ShowDirectionOfRotation at false, and their setters discard values. The factory
 * unwraps the config to choose a weight placement. Complete hands the wrapped config to the
 * completion callback on the control's thread.
 */
using System;
using System.ComponentModel;

namespace PropshaftBalancing.Config.Interfaces
{
    public class CalibrateConfig : Interfaces.IStrobeBalanceConfig
    {
        private readonly System.Windows.Forms.Control _invokable;
        private readonly Interfaces.IStrobeBalanceConfig _config;
        private readonly Action<Interfaces.IBalanceConfig> _onComplete;
        public CalibrateConfig(System.Windows.Forms.Control invokable, IStrobeBalanceConfig config, Action<Interfaces.IBalanceConfig> onComplete)
        {
            _invokable = invokable;
            _config = config;
            _onComplete = onComplete;
        }

        /// <summary>
        /// Handlers attach to the wrapped config, so the sender they receive is that config, not
        /// this wrapper.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _config.PropertyChanged += value; }
            remove { _config.PropertyChanged -= value; }
        }

        public string Description
        {
            get { return _config.Description; }
            set { _config.Description = value; }
        }

        public WeightStyle WeightStyle
        {
            // Read-only here, since the setter on the wrapped config is not exposed.
            get { return _config.WeightStyle; }
        }

        public double[] AvailableWeights
        {
            get { return _config.AvailableWeights; }
            set { _config.AvailableWeights = value; }
        }

        public double TrialWeight
        {
            get { return _config.TrialWeight; }
            set { _config.TrialWeight = value; }
        }

        public int DesiredRPM
        {
            get { return _config.DesiredRPM; }
            set { _config.DesiredRPM = value; }
        }

        public int DesiredRPMRange
        {
            get { return _config.DesiredRPMRange; }
            set { _config.DesiredRPMRange = value; }
        }

        public double InbalanceLowThresh
        {
            get { return _config.InbalanceLowThresh; }
            set { _config.InbalanceLowThresh = value; }
        }

        public int NumberOfCaptures
        {
            get { return _config.NumberOfCaptures; }
            set { _config.NumberOfCaptures = value; }
        }

        public double InbalanceHighThresh
        {
            get { return _config.InbalanceHighThresh; }
            set { _config.InbalanceHighThresh = value; }
        }

        public ImbalanceMagUnit MagUnit
        {
            get { return _config.MagUnit; }
            set { _config.MagUnit = value; }
        }

        public ImbalanceAngleUnit AngleUnit
        {
            get { return _config.AngleUnit; }
            set { _config.AngleUnit = value; }
        }

        public double Diameter
        {
            get { return _config.Diameter; }
            set { _config.Diameter = value; }
        }

        public double Circumference
        {
            get { return _config.Circumference; }
            set { _config.Circumference = value; }
        }

        public NumberingDirection NumberingDirection
        {
            get { return NumberingDirection.Clockwise; }
            set { }
        }

        public bool ShowDirectionOfRotation
        {
            get { return false; }
            set { }
        }

        public double LightPhaseOffset
        {
            get { return _config.LightPhaseOffset; }
            set { _config.LightPhaseOffset = value; }
        }

        /// <summary>
        /// Returns the same wrapped instance, so changes made through it also show up through this
        /// wrapper.
        /// </summary>
        public IStrobeBalanceConfig ToIStrobeBalanceConfig()
        {
            return _config;
        }

        public void Complete()
        {
            // Called off the UI thread, it queues itself with BeginInvoke and returns at once. The
            // queued call then runs the callback on the control's thread.
            if (_invokable.InvokeRequired)
            {
                _invokable.BeginInvoke((System.Windows.Forms.MethodInvoker)Complete);
                return;
            }
            _onComplete(_config);
        }
    }
}
