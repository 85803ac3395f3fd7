using System.Windows;

namespace Velbebex.Interop.Windows.Win32Interop
{
    /// <summary>
    /// The system's display metrics that the full-screen window reads.
    /// </summary>
    internal sealed class SystemParameters2
    {
        public static SystemParameters2 Current { get; } = new SystemParameters2();

        /// <summary>
        /// The height of the primary screen's client area of a full-screen window, in device-independent pixels.
        /// </summary>
        public double FullPrimaryScreenHeight => SystemParameters.FullPrimaryScreenHeight;
    }
}
