using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace Velbebex.Helpers.SerialDecoding
{
    /// <summary>
    /// The serial-decoding texts and images by key: a decoder's image, the advanced settings' tags the plug-ins
    /// name (as "SerialDecoding.Tag_DataBits"), the table's own columns and the decode table's labels.
    /// </summary>
    public static class SerialDecodingLocalisations
    {
        /// <summary>The id of a decoder's image: its name between "SerialDecoding_" and "_Image".</summary>
        public static string GetImageResourceID(string decoderName) => "SerialDecoding_" + decoderName + "_Image";

        /// <summary>The text under <paramref name="key"/>; the key itself when the program holds no such text.</summary>
        public static string GetString(string key) => VelbebexIoC.Default.Resolve<Localizer>().GetString(key);

        /// <summary>The label of the columns a decode table shows.</summary>
        public static string TableContents => GetString("SerialDecoding_TableContents");
    }
}
