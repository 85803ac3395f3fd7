namespace GarraRio.Wpf
{
    /// <summary>
    /// Values the controls' styles share.
    /// </summary>
    internal static class StyleConstants
    {
        /// <summary>
        /// A size that is not set, so the control sizes itself (as WPF's NaN width or height).
        /// </summary>
        public const double InvalidValue = double.NaN;
    }
}
