using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace Velbebex.Automotive.Vin.Database
{
    /// <summary>
    /// The VIN library loads an xml file that contains all of the world manufacturer identifers to attempt to
    /// determine where the VIN comes from.
    /// </summary>
    public static class VinLibrary
    {
        #region Public Members
        #region LoadLibrary
        /// <summary>
        /// Loads xml library from the specified FileStream and loads the data into the library.
        /// </summary>
        /// <param name="fileStream">File stream of the xml library file</param>
        public static void LoadLibrary(Stream fileStream)
        {
            var xmlDoc = new XmlDocument();
            // The stream is read but not closed. Disposing it stays with the caller.
            xmlDoc.Load(fileStream);
            LoadLibrary(xmlDoc);
        }

        /// <summary>
        /// Loads xml library from an already initialized XmlDocument and loads the data into the library.
        /// </summary>
        /// <param name="document">XMl Document of xml library</param>
        public static void LoadLibrary(XmlDocument document)
        {
            // Entries are appended, so loading twice keeps duplicates, and GetVehicle returns the
            // first match.
            vehicleManufacturers.AddRange(ParseWmiXml(document));
        }
        #endregion LoadLibrary

        #region Get Vehicle
        /// <summary>
        /// Gets the vehicle that contains the specified world manufacturer identifier.
        /// </summary>
        /// <param name="worldManufacturerIdentifier">World manufatuerer identifier</param>
        /// <returns>WMI instance that stores the WMI as well as the human-readable manufacturer, returns null
        /// if no manufacurer was found.</returns>
        public static WorldManufacturerIdentifier GetVehicle(string worldManufacturerIdentifier)
        {
            // This is a linear, case-sensitive, exact match on the WMI string, with no trimming.
            foreach (var vehicle in vehicleManufacturers)
            {
                if (vehicle.Wmi == worldManufacturerIdentifier)
                {
                    return vehicle;
                }
            }
            return null;
        }
        #endregion Get Vehicle
        #endregion Public Members

        #region Private Members
        /// <summary>
        /// This shared static list is not synchronized, so loading while another thread runs a
        /// lookup is not guarded.
        /// </summary>
        private static readonly List<WorldManufacturerIdentifier> vehicleManufacturers = new List<WorldManufacturerIdentifier>();

        private static WorldManufacturerIdentifier[] ParseWmiXml(XmlNode root)
        {
            // Returns null when the root has no WMICodes child. The foreach below then throws
            // NullReferenceException.
            var wmiEntries = GetVehicleELements(root);
            var vehicles = new List<WorldManufacturerIdentifier>();
            foreach (XmlElement entryElement in wmiEntries)
            {
                vehicles.Add(WorldManufacturerIdentifier.LoadXML(entryElement));
            }
            return vehicles.ToArray();
        }

        private static XmlNodeList GetVehicleELements(XmlNode node)
        {
            // XPath relative to the given node. For an XmlDocument, WMICodes must be the document
            // element.
            var wmiNode = node.SelectSingleNode("WMICodes");
            if(wmiNode != null)
            {
                return wmiNode.SelectNodes("WMIEntry");
            }
            return null;
        }
        #endregion Private Members
    }

    /// <summary>
    /// Stores the world manufacturer identifier.
    /// </summary>
    public class WorldManufacturerIdentifier
    {
        #region Public Members
        #region Constructors
        /// <summary>
        /// Creates a new vehicle instance that stores the WMI as well as the human-readable manufacturer name.
        /// </summary>
        /// <param name="wmi">World manufacturer identifier</param>
        /// <param name="manufacturer">Manufacturer name</param>
        public WorldManufacturerIdentifier(string wmi, string manufacturer)
        {
            this.wmi = wmi;
            this.manufactuer = manufacturer;
        }
        #endregion Constructors

        #region Accessors
        /// <summary>
        /// Gets the world manufacturer identifier for this object instance.
        /// </summary>
        public string Wmi
        {
            get { return wmi; }
        }

        /// <summary>
        /// Gets the human-readable manufacturer name for this object instance.
        /// </summary>
        public string Manufacturer
        {
            get { return manufactuer; }
        }
        #endregion Accessors

        #region Static Methods
        /// <summary>
        /// Loads this instance from the specified xml element.
        /// </summary>
        /// <param name="element">Xml element to load from</param>
        /// <returns>New WorldManfuacturerIdentifier instance</returns>
        public static WorldManufacturerIdentifier LoadXML(XmlElement element)
        {
            // A missing WMI or Manufacturer child gives an empty string, not null, so the entry
            // still loads.
            string wmi = string.Empty;
            string manufacturer = string.Empty;
            var wmiNode = element.SelectSingleNode("WMI");
            if(wmiNode != null)
            {
                wmi = wmiNode.InnerText;
            }
            var manufaturerNode = element.SelectSingleNode("Manufacturer");
            if(manufaturerNode != null)
            {
                manufacturer = manufaturerNode.InnerText;
            }
            return new WorldManufacturerIdentifier(wmi, manufacturer);
        }
        #endregion Static Methods
        #endregion Public Members

        #region Private Members
        private readonly string wmi;
        private readonly string manufactuer;
        #endregion Private Members
    }
}
