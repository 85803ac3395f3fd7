using System;
using Velbebex.Common.Types.Drawing.Interfaces;

namespace Velbebex.Common.Types.Printing
{
    /// <summary>
    /// What the print-out's header shows: the maker's logo and the program's name, as pictures.
    /// </summary>
    public sealed class PrintHeaderComponents
    {
        public PrintHeaderComponents(IImage logo, IImage text)
        {
            Logo = logo;
            Text = text;
        }

        public IImage Logo { get; }

        public IImage Text { get; }
    }

    /// <summary>
    /// What the print-out's footer shows: when it was printed, the maker's logo and address, the calibration
    /// text, and the program and unit it was made with.
    /// </summary>
    public sealed class PrintFooterComponents
    {
        public PrintFooterComponents(DateTime timestamp, string logo, string website, string calibrationText, string platform1, string platform2)
        {
            Timestamp = timestamp;
            Logo = logo;
            Website = website;
            CalibrationText = calibrationText;
            Platform1 = platform1;
            Platform2 = platform2;
        }

        public DateTime Timestamp { get; }

        public string Logo { get; }

        public string Website { get; }

        public string CalibrationText { get; }

        public string Platform1 { get; }

        public string Platform2 { get; }
    }
}
