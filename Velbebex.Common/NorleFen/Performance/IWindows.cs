namespace NorleFen.Performance
{
    /// <summary>
    /// Multiplies an array in place by a window function.
    /// </summary>
    public interface IWindows
    {
        void WindowHann(float[] srcDst);

        void WindowHamming(float[] srcDst);

        void WindowBartlett(float[] srcDst);

        void WindowBlackmanStd(float[] srcDst);
    }
}
