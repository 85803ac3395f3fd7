/*
 * A user-defined vibration that either scales another vibration's result by a correction factor
 * or, with no base vibration, turns a fixed frequency into a value scaled by 60. Equals compares
 * IndexPosition alone, so two custom vibrations with the same index are equal whatever their other
 * settings. The constructor sets all state, then calls OnChanged on the controller so listeners
 * see the new entry.
 */
using System;
using MelnoZa.Common.Properties;
using Velbebex.Common;

namespace NoiseVibrationHarshness.Vibrations
{
    public class CustomVibration : Vibration
    {
        private readonly string _shortName;
        private Vibration _baseVibration;
        private readonly string _displayName;
	    private double _correctionFactor;
	    private double _fixedFrequency;

        public CustomVibration(VibrationController vibrationController, Vibration baseVibration, double correctionFactor, string displayName, string shortName, int indexPosition, double fixedFrequency)
            : base(1, vibrationController)
        {
            CorrectionFactor = correctionFactor;
            BaseVibration = baseVibration;
            _displayName = displayName;
            _shortName = shortName;
            IndexPosition = indexPosition;
            FixedFrequency = fixedFrequency;
            // The notification comes after every field is set, so handlers read a complete object.
            vibrationController.OnChanged();
        }

        public Vibration BaseVibration
        {
            get { return _baseVibration; }
            set { _baseVibration = value; }
        }

        public override string DisplayName
        {
            get { return _displayName; }
        }

        public override string ToolTipHeader
        {
            get { return DisplayName; }
        }

        public override VibrationType Type
        {
            get { return VibrationType.CustomVibration; }
        }

        public override bool CanCalculate
        {
            // && binds tighter than ||, so this is true with a nonzero fixed frequency, or with a
            // base vibration that can itself calculate. A nonzero fixed frequency makes it true
            // even when the base is set and cannot calculate, yet Calculate still uses the base.
            get { return FixedFrequency != 0 || BaseVibration != null && BaseVibration.CanCalculate; }
        }

        public override string Tag
        {
            get { return _shortName; }
        }

        protected override string ToolTipTextUndecorated
        {
            get
            {
                // Shows the base vibration's tag when present, otherwise the fixed frequency,
                // giving text such as "12.5 * 2".
                var tag = BaseVibration == null ? FixedFrequency.ToString() : BaseVibration.Tag;
                return string.Format("{0} * {1}", tag, CorrectionFactor);
            }
        }

        public double CorrectionFactor
        {
            get { return _correctionFactor; }
            set { _correctionFactor = value; }
        }

        public double FixedFrequency
        {
            get { return _fixedFrequency; }
            set { _fixedFrequency = value; }
        }

        public override double Calculate(double engineRpm, double roadSpeedInMph, int gear)
        {
            // Without a base, fixed frequency 10 and factor 2 give 10 * 2 * 60 = 1200. With a
            // base, the base's result, including a -1, is multiplied by the factor.
            return BaseVibration == null ? FixedFrequency * CorrectionFactor * 60d :
                BaseVibration.Calculate(engineRpm, roadSpeedInMph, gear) * CorrectionFactor;
        }

        public override string GetHelpLink()
        {
            return string.Empty;
        }

        public override bool Equals(Vibration other)
        {
            var cv = other as CustomVibration;
            // Any vibration that is not a CustomVibration is never equal to this one.
            return cv != null && (IndexPosition == cv.IndexPosition);
        }
    }
}
