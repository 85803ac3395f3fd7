using ICSharpCode.SharpZipLib.Zip;

namespace Velbebex.Common.ExtensionMethods
{
    public static class ZipEntryExtensions
    {
        /// <summary>
        /// True when the zip entry is encrypted with AES (the weak traditional zip encryption is refused).
        /// </summary>
        public static bool IsEncryptedToASufficientStandard(this ZipEntry entry)
        {
            return entry != null && entry.IsCrypted && entry.AESKeySize > 0;
        }
    }
}
