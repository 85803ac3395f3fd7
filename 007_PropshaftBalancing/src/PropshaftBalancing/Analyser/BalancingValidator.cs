/*
 * Checks captured vibration and optical trigger signals and estimates the trigger frequency from
 * threshold crossings. The accelerometer check and ApproximateTriggerFrequency work on a trailing
 * window of at most 0.5 X units, built once and cached per instance. TriggerFrequency uses the
 * whole optical signal on every call. Crossings are found around the signal mean, with a band of
 * 5% of that mean.
 */
using Velbebex.Automotive.DSP;
using BrivaVik.Signals;
using System.Linq;

namespace PropshaftBalancing.Analyser
{
    public class BalancingValidator
    {
        /// <summary>
        /// Both the window length and the minimum signal length, in the signal's X units, that is
        /// needed before the signal is trimmed.
        /// </summary>
        private const float NoSignalThreshold = 0.5f;
        private const float NegativePositiveThresholdRatio = 0.05f;
        private readonly Signal _optical;
        private readonly Signal _vibration;
        private readonly bool _isIEPE;

        private SignalF _maxVerticalOpticalTrigSignalF;
        private SignalF _lastSecondSignal;

        public BalancingValidator(Signal optical, Signal vibration, bool isIEPE)
        {
            _optical = optical;
            _vibration = vibration;
            _isIEPE = isIEPE;
        }

        public static double GetTriggerFrequency(SignalF optical) => CalculateTriggerFrequency(ConvertTriggerSignalF(optical));

        public bool ValidateAccelerometer()
        {
            if (_vibration == null) return false;
            if (_vibration.Data == null || _vibration.Length == 0) return false;

            // The window is built on the first call only, so later calls reuse it even if the
            // vibration data changes.
            if (_lastSecondSignal == null)
            {
                _lastSecondSignal = LastSecondSignal(_vibration);
                _lastSecondSignal.Invalidate();
            }
            if (_lastSecondSignal != null)
                return (_lastSecondSignal.RangeY.Length > (_isIEPE ? 0.12 : 0.015));
            return true;
        }

        public double ApproximateTriggerFrequency()
        {
            if (_maxVerticalOpticalTrigSignalF == null)
                _maxVerticalOpticalTrigSignalF = ConvertTriggerSignalF(SignalF.Convert(_optical));
            return CalculateTriggerFrequency(_maxVerticalOpticalTrigSignalF);
        }

        public double TriggerFrequency() => CalculateTriggerFrequency(SignalF.Convert(_optical));

        private static SignalF ConvertTriggerSignalF(SignalF original)
        {
            SignalF lastSecondSignal = LastSecondSignal(original);

            // Raises the first sample to 110% of the window's highest value, which widens RangeY
            // and lifts the mean used as the crossing level.
            lastSecondSignal.Data[0] = (float)(lastSecondSignal.RangeY.High * 1.1);
            lastSecondSignal.Invalidate();

            return lastSecondSignal;
        }

        private static double CalculateTriggerFrequency(SignalF signal)
        {
            // A window with a peak-to-peak spread below 1 counts as no trigger and gives 0.
            if (signal.RangeY.Length < 1)
                return 0;

            float average = signal.Data.Average();
            float thresholdSize = average * NegativePositiveThresholdRatio;

            CrossingPointCalculator calc = new CrossingPointCalculator(signal.Data);
            int[] points = calc.CrossingPointsAbsolute(average, thresholdSize);

            if (points.Length > 2)
            {
                double avg = 0;
                // The loop starts at 2, so the gap between the first two crossings is left out.
                // The average covers the remaining Length − 2 gaps.
                for (int p = 2; p < points.Length; p++)
                {
                    avg += points[p] - points[p - 1];
                }

                avg /= (points.Length - 2);

                // Each gap counts as half a period. For example, with a 10-sample average and
                // ScaleX of 0.001, the result is 1 / (10 × 0.001 × 2) = 50.
                return 1 / (avg * signal.ScaleX * 2);
            }

            return 0;
        }

        private static SignalF LastSecondSignal(Signal vertSignal)
        {
            SignalF result = SignalF.Convert(vertSignal);
            if (result.RangeX.Length > NoSignalThreshold)
            {
                SignalF lastSecondSignal = result.CloneEmpty();
                // For example, ScaleX of 0.001 keeps the last 500 samples.
                int lastSecondLength = (int)(NoSignalThreshold / result.ScaleX);
                lastSecondSignal.Data = new float[lastSecondLength];
                System.Array.Copy(result.Data, result.Length - lastSecondLength, lastSecondSignal.Data, 0, lastSecondLength);
                result = lastSecondSignal;
            }
            result.Invalidate();
            return result;
        }
    }
}
