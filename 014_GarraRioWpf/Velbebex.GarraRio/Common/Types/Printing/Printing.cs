using Velbebex.Common.Types.DalDefinitions;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.Services.Themes;

namespace Velbebex.Common.Types.Printing
{
    /// <summary>
    /// Makes the program's images from their resource names.
    /// </summary>
    public interface IImageFactory
    {
        IImage FromResourceId(string resourceId);
    }

    /// <summary>
    /// The program's images. The art is not part of this source: each image is a placeholder of one
    /// colour (the theme's main text colour), of the size a print header gives a logo.
    /// </summary>
    public sealed class ImageFactory : IImageFactory
    {
        /// <inheritdoc />
        public IImage FromResourceId(string resourceId) => new PlaceholderImage(120, 40, Color.FromArgb(0xFF, 0x80, 0x80, 0x80));
    }

    /// <summary>
    /// What the head of each printed page shows: the maker's logo and the program's name as images.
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
    /// What the foot of each printed page shows: when the capture was taken, the maker's logo and
    /// web address, the calibration text and two lines about the program and the device.
    /// </summary>
    public sealed class PrintFooterComponents
    {
        public PrintFooterComponents(Timestamp timestamp, string logo, string webAddress, string calibrationText, string platformLine1, string platformLine2)
        {
            Timestamp = timestamp;
            Logo = logo;
            WebAddress = webAddress;
            CalibrationText = calibrationText;
            PlatformLine1 = platformLine1;
            PlatformLine2 = platformLine2;
        }

        public Timestamp Timestamp { get; }

        public string Logo { get; }

        public string WebAddress { get; }

        public string CalibrationText { get; }

        public string PlatformLine1 { get; }

        public string PlatformLine2 { get; }
    }
}
