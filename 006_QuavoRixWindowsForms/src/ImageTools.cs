/*
 * Decodes an Image from a byte array wrapped in a memory stream.
 */
using System.Drawing;
using System.IO;

namespace QuavoRix.Windows.Forms
{
    public class ImageTools
    {
        public static Image FromBytes(byte[] bytes)
            => Image.FromStream(new MemoryStream(bytes));
    }
}
