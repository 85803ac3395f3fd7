/*
 * XmlSerializer model for the ComParam, BusType, ErrorCode and IoControl entries of a module
 * description file, with each property bound to an XML element or attribute name. Values such as
 * DEFAULT_VALUE, MIN_VALUE, MAX_VALUE, DATA_TYPE, CLASS and LAYER stay as raw text, and nothing
 * here parses or checks them. A BusType lists ComParamReference entries. GetComParam resolves each
 * one against a pool of ComParam definitions that the caller supplies.
 */
namespace Velbebex.Automotive.Iso22900.Files.ModuleDescriptionFile
{
#pragma warning disable CS1591
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// One COMPARAM_REF element: the default, minimum and maximum text plus the COMPARAM reference.
    /// Any of these elements missing from the XML leaves its property null.
    /// </summary>
    public class ComParamReference
    {
        private string _defaultValue;

        private string _min;

        private string _max;

        private Reference _comParam;

        [XmlElement("DEFAULT_VALUE")]
        public string DefaultValue
        {
            get
            {
                return this._defaultValue;
            }

            set
            {
                this._defaultValue = value;
            }
        }

        [XmlElement("MIN_VALUE")]
        public string Min
        {
            get
            {
                return this._min;
            }

            set
            {
                this._min = value;
            }
        }

        [XmlElement("MAX_VALUE")]
        public string Max
        {
            get
            {
                return this._max;
            }

            set
            {
                this._max = value;
            }
        }

        [XmlElement("COMPARAM")]
        public Reference ComParam
        {
            get
            {
                return this._comParam;
            }

            set
            {
                this._comParam = value;
            }
        }

        /// <summary>
        /// Passes the pool to the COMPARAM reference's FindReferencedItem, so the result depends
        /// entirely on what the caller puts in the pool. Nothing is cached, and each call repeats
        /// the lookup.
        /// </summary>
        public ComParam GetComParam(IEnumerable<ComParam> pool)
        {
            return this.ComParam.FindReferencedItem(pool);
        }
    }

    /// <summary>
    /// A ComParam definition, where EID is an attribute and the other fields are child elements. ID
    /// binds to a uint, so XmlSerializer throws InvalidOperationException while reading text that
    /// is not an unsigned number, and a missing ID leaves 0.
    /// </summary>
    public class ComParam : IReferenceItem
    {
        private string _eid;

        private uint _id;

        private string _shortName;

        private string _dataType;

        private string _defaultValue;

        private string _class;

        private string _layer;

        [XmlAttribute("EID")]
        public string Eid
        {
            get
            {
                return this._eid;
            }

            set
            {
                this._eid = value;
            }
        }

        [XmlElement("ID")]
        public uint Id
        {
            get
            {
                return this._id;
            }

            set
            {
                this._id = value;
            }
        }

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

        /// <summary>
        /// DATA_TYPE, CLASS and LAYER are kept as text. Nothing here maps them to ParameterDataType
        /// or PduParameterClass values.
        /// </summary>
        [XmlElement("DATA_TYPE")]
        public string DataType
        {
            get
            {
                return this._dataType;
            }

            set
            {
                this._dataType = value;
            }
        }

        [XmlElement("DEFAULT_VALUE")]
        public string DefaultValue
        {
            get
            {
                return this._defaultValue;
            }

            set
            {
                this._defaultValue = value;
            }
        }

        [XmlElement("CLASS")]
        public string Class
        {
            get
            {
                return this._class;
            }

            set
            {
                this._class = value;
            }
        }

        [XmlElement("LAYER")]
        public string Layer
        {
            get
            {
                return this._layer;
            }

            set
            {
                this._layer = value;
            }
        }
    }

    /// <summary>
    /// A bus type with its COMPARAM_REF children. Because XmlElement is applied to the array, each
    /// reference is a repeated direct child element with no wrapping container element.
    /// </summary>
    public class BusType
    {
        private string _eid;
        private uint _id;
        private string _shortName;
        private ComParamReference[] _comParam;

        [XmlAttribute("EID")]
        public string Eid
        {
            get
            {
                return this._eid;
            }

            set
            {
                this._eid = value;
            }
        }

        [XmlElement("ID")]
        public uint Id
        {
            get
            {
                return this._id;
            }

            set
            {
                this._id = value;
            }
        }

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

        [XmlElement("COMPARAM_REF")]
        public ComParamReference[] ComParam
        {
            get
            {
                return this._comParam;
            }

            set
            {
                this._comParam = value;
            }
        }
    }

    /// <summary>
    /// An error code entry made of a numeric ID, SHORT_NAME and DESCRIPTION. Unlike the other
    /// entries in this file, it has no EID attribute.
    /// </summary>
    public class ErrorCode
    {
        private uint _id;

        private string _shortName;

        private string _description;

        [XmlElement("ID")]
        public uint Id
        {
            get
            {
                return this._id;
            }

            set
            {
                this._id = value;
            }
        }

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
    }

    /// <summary>
    /// Has the same EID, ID and SHORT_NAME fields as BusType but no COMPARAM_REF list.
    /// </summary>
    public class IoControl
    {
        private string _eid;
        private uint _id;
        private string _shortName;

        [XmlAttribute("EID")]
        public string Eid
        {
            get
            {
                return this._eid;
            }

            set
            {
                this._eid = value;
            }
        }

        [XmlElement("ID")]
        public uint Id
        {
            get
            {
                return this._id;
            }

            set
            {
                this._id = value;
            }
        }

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
    }
#pragma warning restore CS1591
}
