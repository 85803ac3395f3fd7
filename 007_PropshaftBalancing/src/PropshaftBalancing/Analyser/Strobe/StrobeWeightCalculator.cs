/*
 * Holds the phase offset and scale that map raw strobe vectors into the weight frame. A trial run
 * sets both from the change its trial weight caused and writes the offset back to the config;
 * Transform and TransformScaled then rotate, and optionally scale, any vector.
 */
using Velbebex.Automotive.DSP;
using PropshaftBalancing.Config.Interfaces;

namespace PropshaftBalancing.Analyser.Strobe
{
    public class StrobeWeightCalculator
    {
        private readonly IStrobeBalanceConfig config;
        private double scaledFactor;
        private Vector phaseShift;
        private Vector trialVector;

        public StrobeWeightCalculator(IStrobeBalanceConfig config, double phaseOffset)
        {
            this.config = config;
            phaseShift = Vector.PolarVector(phaseOffset, 1);
        }

        public Vector TrialVector
        {
            get
            {
                return trialVector;
            }
            private set
            {
                trialVector = value;
            }
        }

        public double PhaseOffset
        {
            get
            {
                return phaseShift.Phase;
            }
        }

        public void CalculatePhaseOffsetAndScaledFactor(Vector baseline, Vector trialRunResult, double trialWeightAngle)
        {
            TrialVector = trialRunResult - baseline;
            scaledFactor = TrialVector.Magnitude / config.TrialWeight;
            // A trial vector at phase 1.2 with trial angle 0.5 gives offset 0.7, so Transform
            // moves a vector at 1.2 to 0.5, the trial weight's angle; magnitude 6 with TrialWeight
            // 3 gives scale 2.
            phaseShift = Vector.PolarVector(TrialVector.Phase - trialWeightAngle, 1.0);

            config.LightPhaseOffset = PhaseOffset;
        }

        public Vector Transform(Vector raw)
        {
            if (raw == null)
            {
                return null;
            }

            return raw.AddPhaseShift(-PhaseOffset);
        }

        public Vector TransformScaled(Vector raw)
        {
            if (raw == null)
            {
                return null;
            }

            // Before the first calibration, scaledFactor is 0, so 1.0/scaledFactor is positive
            // infinity.
            return Transform(raw)*(1.0/scaledFactor);
        }
    }
}
