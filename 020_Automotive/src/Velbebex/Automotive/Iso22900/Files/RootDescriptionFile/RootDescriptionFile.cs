/*
 * XmlSerializer model of the root description file. Its MVCI_PDU_API_ROOT element holds a standard
 * version attribute and one MvciPduApi per MVCI_PDU_API child. Each API entry gives its names and
 * three MvciFile locations: the library file and the module and cable description files. Each
 * location is the raw text of a URI attribute, and nothing here resolves or opens those paths.
 */
using System.Xml.Serialization;

using Types = Velbebex.Automotive.Iso22900.Types;

#pragma warning disable CS1591
namespace Velbebex.Automotive.Iso22900.Files.RootDescriptionFile
{
    /// <summary>
    /// If the root element of the document is not MVCI_PDU_API_ROOT, XmlSerializer throws
    /// InvalidOperationException. StandardVersion is kept as a string and is not parsed.
    /// </summary>
    [XmlRoot("MVCI_PDU_API_ROOT")]
    public class RootDescriptionFile
    {
        private string _standardVersion;
        private MvciPduApi[] _mvciPduApis;

        [XmlAttribute("MVCI_PART2_STANDARD_VERSION")]
        public string StandardVersion
        {
            get
            {
                return this._standardVersion;
            }

            set
            {
                this._standardVersion = value;
            }
        }

        /// <summary>
        /// Repeated MVCI_PDU_API children map straight into this array with no wrapper element. The
        /// order of the entries follows their order in the document.
        /// </summary>
        [XmlElement("MVCI_PDU_API")]
        public MvciPduApi[] Api
        {
            get
            {
                return this._mvciPduApis;
            }

            set
            {
                this._mvciPduApis = value;
            }
        }
    }

    public class MvciPduApi
    {
        private string _shortName;
        private string _description;
        private string _supplierName;
        private MvciFile _libraryFile;
        private MvciFile _moduleDescriptionFile;
        private MvciFile _cableDescriptionFile;

        [XmlElement("SHORT_NAME")]
        public string ShortName
        {
            get
            {
                return this._shortName;
            }

            set
            {
                this._shortName = value;
            }
        }

        [XmlElement("DESCRIPTION")]
        public string Description
        {
            get
            {
                return this._description;
            }

            set
            {
                this._description = value;
            }
        }

        [XmlElement("SUPPLIER_NAME")]
        public string SupplierName
        {
            get
            {
                return this._supplierName;
            }

            set
            {
                this._supplierName = value;
            }
        }

        [XmlElement("LIBRARY_FILE")]
        public MvciFile LibraryFile
        {
            get
            {
                return this._libraryFile;
            }

            set
            {
                this._libraryFile = value;
            }
        }

        [XmlElement("MODULE_DESCRIPTION_FILE")]
        public MvciFile ModuleDescriptionFile
        {
            get
            {
                return this._moduleDescriptionFile;
            }

            set
            {
                this._moduleDescriptionFile = value;
            }
        }

        [XmlElement("CABLE_DESCRIPTION_FILE")]
        public MvciFile CableDescriptionFile
        {
            get
            {
                return this._cableDescriptionFile;
            }

            set
            {
                this._cableDescriptionFile = value;
            }
        }
    }

    /// <summary>
    /// Only the URI attribute is read. Its text is stored as given, with no path resolution or
    /// existence check here.
    /// </summary>
    public class MvciFile
    {
        private string _uri;

        [XmlAttribute("URI")]
        public string Uri
        {
            get
            {
                return this._uri;
            }

            set
            {
                this._uri = value;
            }
        }
    }
}
#pragma warning restore CS1591
