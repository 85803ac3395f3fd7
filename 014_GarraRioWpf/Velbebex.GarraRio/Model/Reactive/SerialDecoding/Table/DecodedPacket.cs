using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Velbebex.GarraRio.Reactive.SerialDecoding.Table
{
    /// <summary>One decoded packet: its type, the plug-in's label and error text, and the column values.</summary>
    public class DecodedPacket
    {
        public double Time;
        public string Type, Label, Error;
        public Dictionary<string, string> Values = new Dictionary<string, string>();

        /// <summary>The same columns' values before their display format: the logical bits, or the plug-in's text.</summary>
        public Dictionary<string, string> Bits = new Dictionary<string, string>();

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:0.000000000} s  {1}{2}  {3}{4}", Time, Type,
                string.IsNullOrEmpty(Label) ? "" : " (" + Label + ")", string.Join(", ", Values.Select(v => v.Key + "=" + v.Value)),
                string.IsNullOrEmpty(Error) ? "" : "  [" + Error + "]");
        }
    }
}
