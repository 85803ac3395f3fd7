using System.Collections.Generic;
using System.Linq;

namespace Velbebex.Automotive.Iso22900.Files.ModuleDescriptionFile
{
    /// <summary>
    ///     Represents a MVCI protocol module type. When there is a list of MODULETYPEs in the MODULE_DESCRIPTION, the user
    ///     should optionally select a <see cref="Id" />, which gets passed to IOCTL_SET_MODULE_TYPE.
    /// </summary>
    public class ModuleType
    {
        /// <summary>
        ///     ID of the module type; maximum length: 10
        /// </summary>
        [System.Xml.Serialization.XmlElement("ID")]
        public uint Id { get; set; }

        /// <summary>
        ///     Short name of the module type; maximum length: 254
        /// </summary>
        [System.Xml.Serialization.XmlElement("SHORT_NAME")]
        public string ShortName { get; set; }

        /// <summary>
        ///     Description of the module type; maximum length: 254; minimum length: 1
        /// </summary>
        [System.Xml.Serialization.XmlElement("DESCRIPTION")]
        public string Description { get; set; }

        /// <summary>
        ///     Each resource conflict group that applies to this module.
        /// </summary>
        [System.Xml.Serialization.XmlElement("RESOURCE_CONFLICT_GROUP")]
        public ResourceConflictGroup[] ConflictGroups { get; set; }

        /// <summary>
        ///     The I/O controls that are supported when this module type is selected
        /// </summary>
        [System.Xml.Serialization.XmlElement("IO_CTRL")]
        public Reference[] IoControlReferences { get; set; }

        /// <summary>
        ///     the resources that are supported when this module type is selected.
        /// </summary>
        [System.Xml.Serialization.XmlElement("RESOURCE")]
        public Reference[] ResourceReferences { get; set; }

        /// <summary>
        ///     Gets all <see cref="IoControl" />s referenced by this <see cref="ModuleType" />
        /// </summary>
        /// <param name="controlPool">Collection of I/O controls to select from.</param>
        public IEnumerable<IoControl> GetSupportedIoControls(IEnumerable<IoControl> controlPool)
        {
            // Throws if IoControlReferences is null, which happens when the file lists no IO_CTRL
            // under this module type. The projection is deferred, so it is re-evaluated for every
            // candidate in the pool.
            var refs = IoControlReferences.Select(e => e.IdReference);

            // Lazy result: filtering runs only when enumerated, and it reflects the pool at that
            // time. An I/O control whose Eid matches no reference is left out without error.
            return controlPool.Where(a => refs.Contains(a.Eid));
        }

        /// <summary>
        ///     Gets all <see cref="Resource" />s referenced by this <see cref="ModuleType" />
        /// </summary>
        /// <param name="resourcePool">Collection of resources to select from.</param>
        public IEnumerable<Resource> GetSupportedResources(IEnumerable<Resource> resourcePool)
        {
            // Throws if ResourceReferences is null, which happens when no RESOURCE element was
            // present. The projection is deferred and is walked again for each candidate resource.
            var refs = ResourceReferences.Select(e => e.IdReference);

            // Lazy result, evaluated on enumeration. Duplicate references do not duplicate the
            // output, because each pool item is tested once.
            return resourcePool.Where(a => refs.Contains(a.Eid));
        }
    }
}
