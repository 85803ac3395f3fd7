namespace NorleFen.Performance
{
    /// <summary>
    /// Convolution and FIR filter design. Frequencies are relative to the sampling rate (0 .. 0.5);
    /// the designed taps fill the whole taps array.
    /// </summary>
    public interface IFilters
    {
        /// <summary>Biased convolution of src1 with src2 (src1.Length values).</summary>
        float[] ConvBiased(float[] src1, float[] src2, int bias);

        void FIRGenLowpass(double rFreq, double[] taps, WindowType windowType, bool normalise);

        void FIRGenHighpass(double rFreq, double[] taps, WindowType windowType, bool normalise);

        void FIRGenBandpass(double rLowFreq, double rHighFreq, double[] taps, WindowType windowType, bool normalise);

        void FIRGenBandstop(double rLowFreq, double rHighFreq, double[] taps, WindowType windowType, bool normalise);
    }
}
