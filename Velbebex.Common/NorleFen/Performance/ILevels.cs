namespace NorleFen.Performance
{
    /// <summary>
    /// Levels of a signal: extremes, their position, zero crossings and reduction.
    /// </summary>
    public interface ILevels
    {
        void MinMax(float[] src, out float min, out float max);

        void MinMax(short[] src, out short min, out short max);

        void MinMax(int start, int len, float[] src, out float min, out float max);

        void MinMax(int start, int len, short[] src, ref short min, ref short max);

        float Max(float[] src);

        float Max(int start, int len, float[] src);

        /// <summary>Index in src of the largest of len elements from start (the first if repeated).</summary>
        int MaxIndex(int start, int len, float[] src, out float max);

        /// <summary>Keeps in srcDst the larger of each pair of elements of src and srcDst.</summary>
        void MaxEvery(float[] src, float[] srcDst);

        /// <summary>Counts the sign changes (zero crossings) in the first len elements.</summary>
        void ZeroCrossingIppZCR(float[] src, int len, out float count);

        /// <summary>Keeps every factor-th element.</summary>
        float[] DownSample(float[] src, int factor);
    }
}
