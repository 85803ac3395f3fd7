namespace Velbebex.Common.Dsp
{
    public static class CommonFilteringOpertions
    {
        /// <summary>The values as single precision, element by element.</summary>
        public static float[] ConvertDataToFloat(double[] data)
        {
            var result = new float[data.Length];
            for (int i = 0; i < data.Length; i++)
                result[i] = (float)data[i];
            return result;
        }
    }
}
