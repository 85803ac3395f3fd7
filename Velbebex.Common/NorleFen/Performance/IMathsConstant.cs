namespace NorleFen.Performance
{
    /// <summary>
    /// Element-wise arithmetic of an array with a constant, in place.
    /// </summary>
    public interface IMathsConstant
    {
        void DivideByConstant(float[] srcDst, float value);

        void MultiplyConstant(float[] srcDst, float value);

        /// <summary>Subtracts value from len elements of srcDst from start.</summary>
        void SubtractConstant(int start, int len, float[] srcDst, float value);
    }
}
