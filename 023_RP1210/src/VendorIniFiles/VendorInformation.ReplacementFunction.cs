/*
 * Holds a vendor's name, default protocol and replacement-function template, and makes filled-in
 * copies from an XML computed-function element. GetPartsFromComputedFunction collects the parts,
 * and WithReplacedFunction substitutes them for the placeholders *p1, *p2 and so on in the
 * template.
 */
using System;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using System.Linq;
using System.Collections.Generic;

namespace RP1210.VendorIniFiles
{
    public sealed class VendorInformation
    {
        public VendorInformation(string replacementFunction, string defaultProtocol, string name)
        {
            ReplacementFunction = replacementFunction ?? throw new ArgumentNullException(nameof(replacementFunction));
            DefaultProtocol = defaultProtocol ?? throw new ArgumentNullException(nameof(defaultProtocol));
            Name = name ?? throw new ArgumentNullException(nameof(name));
        }

        public string Name { get; }
        public string DefaultProtocol { get; }
        public string ReplacementFunction { get; }

        public VendorInformation WithReplacedFunction(XElement computedFunction)
        {
            var replacementParts = GetPartsFromComputedFunction(computedFunction).ToArray();
            var newFunction = ReplacementFunction;
            // Works from the last part down, so that *p1 is not replaced inside *p10 or higher
            // before those placeholders are handled.
            for (int i = replacementParts.Length - 1; i >= 0; i--)
            {
                var currentReplacement = replacementParts[i];
                newFunction = newFunction.Replace($"*p{i + 1}", currentReplacement);
            }

            return new VendorInformation(newFunction, DefaultProtocol, Name);
        }
        public IEnumerable<string> GetPartsFromComputedFunction(XElement computedFunction)
        {
            // Keeps the Value text of each Incoming SubParameter, with the 'x' before each
            // two-digit uppercase hex pair dropped; for example, x1Fx2A becomes 1F2A. Results
            // equal to "00" are skipped. A SubParameter without a Direction or Value child throws
            // NullReferenceException.
            return from part in computedFunction.Elements("SubParameter")
                   let direction = part.Element("Direction").Value
                   let text = part.Element("Value").Value
                   let value = new Regex("x([0-9A-F]{2})").Replace(text, "${1}")
                   where direction == "Incoming"
                   where value != "00"
                   select value;
        }
    }
}
