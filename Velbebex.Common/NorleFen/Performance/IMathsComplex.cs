namespace NorleFen.Performance
{
    /// <summary>
    /// Complex vector maths.
    /// </summary>
    public interface IMathsComplex
    {
        /// <summary>Writes the magnitudes of the first len values of src into dst.</summary>
        void Magnitude(Ipp64fc[] src, double[] dst, int len);

        void Magnitude(Ipp32fc[] src, float[] dst, int len);
    }
}
