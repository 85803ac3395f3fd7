/*
 * Root of the serializable advanced configuration: two lists of configurations, one for each
 * protocol variant.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Velbebex.Automotive.AdvancedConfiguration.Iso15765.JsonSerializable;

namespace Velbebex.Automotive.AdvancedConfiguration
{
    public class JsonSerializableAdvancedConfiguration
    {
        /// <summary>
        /// These types resolve to the JsonSerializable namespace through the using directive, and
        /// the lists start empty, so a new root never starts with null lists.
        /// </summary>
        public List<Iso15765AdvancedConfiguration> Iso15765Configurations { get; set; } = new List<Iso15765AdvancedConfiguration>();
        public List<WwhObdIso15765AdvancedConfiguration> WwhObdIso15765Configurations { get; set; } = new List<WwhObdIso15765AdvancedConfiguration>();
    }
}
