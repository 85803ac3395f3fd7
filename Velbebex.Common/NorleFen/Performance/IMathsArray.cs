namespace NorleFen.Performance
{
    /// <summary>
    /// Element-wise arithmetic between arrays.
    /// </summary>
    public interface IMathsArray
    {
        /// <summary>Adds src to srcDst element by element, in place in srcDst.</summary>
        void Add(float[] src, float[] srcDst);

        /// <summary>Multiplies the first len elements of srcDst by those of src, in place.</summary>
        void Multiply(float[] src, float[] srcDst, int len);

        /// <summary>Squares len elements of srcDst from start, in place.</summary>
        void Square(int start, int len, float[] srcDst);

        /// <summary>Returns a new array of the square roots of src.</summary>
        void SquareRoot(float[] src, out float[] dst);

        /// <summary>Returns a new array of the absolute values of src.</summary>
        void Abs(float[] src, out float[] dst);
    }
}
