using System.Collections.Generic;
using System.Linq;

namespace Velbebex.Automotive.Iso22900.Files.ModuleDescriptionFile
{
    /// <summary>
    ///     Maps a physical pin on the module to a specified pin type.
    /// </summary>
    public class PinOnModule
    {
        /// <summary>
        ///     A numerical value indicating the physical pin on the module for this pin function.
        /// </summary>
        [System.Xml.Serialization.XmlElement("PIN_ON_MODULE")]
        public uint Pin { get; set; }

        /// <summary>
        ///     Describes the function of this physical module pin.
        /// </summary>
        [System.Xml.Serialization.XmlElement("PINTYPE")]
        public Reference PinTypeReference { get; set; }

        /// <summary>
        ///     Gets the referenced pintype
        /// </summary>
        /// <param name="pinTypePool">Collection of pin type references</param>
        public PinType GetPinType(IEnumerable<PinType> pinTypePool)
        {
            // First throws InvalidOperationException when no pin type has a matching Eid.
            // Reference.FindReferencedItem returns default instead. A null PinTypeReference throws
            // before any match is tried.
            return pinTypePool.First(a => a.Eid == PinTypeReference.IdReference);
        }
    }
}
