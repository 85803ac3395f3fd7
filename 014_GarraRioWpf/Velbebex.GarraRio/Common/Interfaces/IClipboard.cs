using Velbebex.Common.Types.Drawing.Interfaces;

namespace Velbebex.Common.Interfaces
{
    /// <summary>
    /// The system clipboard.
    /// </summary>
    public interface IClipboard
    {
        void SetText(string text);

        void SetImage(IImage image);
    }
}
