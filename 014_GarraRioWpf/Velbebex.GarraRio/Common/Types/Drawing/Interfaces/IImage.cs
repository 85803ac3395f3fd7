namespace Velbebex.Common.Types.Drawing.Interfaces
{
    /// <summary>
    /// An image drawn by the model (a graph, a thumbnail), handed to the views as pixels; the view
    /// disposes it once it has copied the pixels.
    /// </summary>
    public interface IImage : System.IDisposable
    {
        int Width { get; }

        int Height { get; }

        /// <summary>
        /// The pixels row by row, four bytes each in blue, green, red, alpha order.
        /// </summary>
        byte[] GetPixelData();
    }
}
