/*
 * Describes one device entry: a required name, an optional description and identifying number, and
 * a settable VendorInformation that CreateConnection uses to extend the connection string when
 * present.
 */
using System;

namespace RP1210.VendorIniFiles
{
    public sealed class DeviceInformation
    {
        /// <summary>
        /// Only name is checked for null.
        /// </summary>
        public DeviceInformation(string internalDescription, int organisationIdentifyingInformation, string name)
        {
            InternalDescription = internalDescription;
            OrganisationIdentifyingInformation = organisationIdentifyingInformation;
            Name = name ?? throw new ArgumentNullException(nameof(name));
        }

        public string Name { get; }
        public string InternalDescription { get; }
        public int OrganisationIdentifyingInformation { get; }
        public VendorInformation VendorInformation { get; set; }
    }
}
