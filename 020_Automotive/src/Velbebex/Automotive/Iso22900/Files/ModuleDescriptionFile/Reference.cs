using System.Collections.Generic;
using System.Linq;

namespace Velbebex.Automotive.Iso22900.Files.ModuleDescriptionFile
{
    /// <summary>
    ///     Used to reference resource, protocol, etc.<br />
    /// </summary>
    public class Reference
    {
        /// <summary>
        ///     Used to specify a reference by its &lt;EID&gt;; minimum length: 1; maximum length: 254.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("IDREF")]
        public string IdReference { get; set; }

        /// <summary>
        /// Returns the first item whose Eid equals IdReference by ordinal string comparison. It
        /// returns default(T), which is null for reference types, when nothing matches.
        /// </summary>
        public T FindReferencedItem<T>(IEnumerable<T> collection) where T : IReferenceItem
        {
            // Only the no-match case of First is caught. A null collection still throws
            // ArgumentNullException out of this method.
            try
            {
                // If several items share the same Eid, the earliest in enumeration order wins.
                return collection.First(a => a.Eid == IdReference);
            }
            catch (System.InvalidOperationException)
            {
                // An exception is thrown if not found. 
                // Since we throw an exception if null is returned we suppress it here.
                return default(T);
            }
        }
    }
}
