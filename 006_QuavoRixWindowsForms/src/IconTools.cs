/*
 * Builds an Icon from a byte array via a memory stream disposed after construction.
 */
using System.Drawing;
using System.IO;

namespace QuavoRix.Windows.Forms
{
    public class IconTools
    {
        public static Icon FromBytes(byte[] bytes)
        {
            using var stream = new MemoryStream(bytes);
            return new Icon(stream);
        }
    }
}
