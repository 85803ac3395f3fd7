namespace NorleFen.Performance
{
    /// <summary>
    /// Array filling.
    /// </summary>
    public interface IArray
    {
        /// <summary>Sets len elements of dst from start to value.</summary>
        void Set(int start, int len, float[] dst, float value);
    }
}
