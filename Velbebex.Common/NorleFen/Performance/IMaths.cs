namespace NorleFen.Performance
{
    /// <summary>
    /// The general maths service: array and constant arithmetic plus logarithms and statistics.
    /// The registered implementation also serves IMathsComplex, which callers reach by a cast.
    /// </summary>
    public interface IMaths : IMathsArray, IMathsConstant
    {
        /// <summary>Replaces every element of srcDst by its decimal logarithm.</summary>
        void Log10(float[] srcDst);

        /// <summary>Mean of len elements of src from start.</summary>
        float Mean(int start, int len, float[] src);

        /// <summary>Standard deviation of the whole array.</summary>
        float StandardDeviation(float[] src);

        /// <summary>Standard deviation of len elements of src from start.</summary>
        float StandardDeviation(int start, int len, float[] src, bool accurate);
    }
}
