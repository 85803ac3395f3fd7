using System.IO;
using System.Text;

namespace Velbebex.GarraRio.FileHandling
{
    /// <summary>
    /// Reads the header of a .pssx file (<see cref="PssxFormat"/>) without its buffers.
    /// </summary>
    public sealed class FileHeaderReader
    {
        /// <summary>
        /// The header's settings; null until <see cref="Read"/> has read one.
        /// </summary>
        public FileSettings Settings { get; private set; }

        /// <summary>
        /// Reads the header from the start of the stream, which stays open. A stream that is no .pssx file throws.
        /// </summary>
        public void Read(Stream stream)
        {
            using (var reader = new StreamReader(stream, Encoding.UTF8, false, 4096, true))
                Settings = PssxFormat.ReadHeader(reader);
        }
    }
}
