using System.Printing;

namespace Velbebex.Common.Types.Printing
{
    /// <summary>
    /// The printer's paper sizes as print tickets take them.
    /// </summary>
    internal static class PaperSizeMapper
    {
        /// <summary>
        /// <paramref name="paperSize"/> (in hundredths of an inch) as a media size in device-independent
        /// pixels (1/96 inch).
        /// </summary>
        public static PageMediaSize ToPageMediaSize(System.Drawing.Printing.PaperSize paperSize) =>
            new PageMediaSize(paperSize.Width * 96.0 / 100.0, paperSize.Height * 96.0 / 100.0);
    }
}
