namespace Velbebex.Common.Types.Drawing.Interfaces
{
    /// <summary>
    /// An image drawn by the model (a graph, a thumbnail), handed to the views as pixels.
    /// </summary>
    public interface IImage
    {
        int Width { get; }

        int Height { get; }

        /// <summary>
        /// The pixels row by row, four bytes each in blue, green, red, alpha order.
        /// </summary>
        byte[] GetPixelData();
    }
}
