/*
 * Holds an engine description (code, type, cylinder count, configuration, position) with its
 * pulley values, and a list of named custom pulley values, with binary and XML round-tripping for
 * each. Engine routes every property setter through SetNotifyProperty, which raises EngineChanged
 * only on a real change. Setters stay quiet while a bulk copy or read runs, and the bulk method
 * then raises the event once at the end. CustomPulleyCollection likewise silences per-item
 * collection events during bulk loads and raises a single Reset afterwards. Each binary writer and
 * its reader must keep the same field order, because the streams carry no field tags.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Xml;
using NoiseVibrationHarshness.VibrationSettings;
using NoiseVibrationHarshness.Vibrations;
using System.Linq;

namespace NoiseVibrationHarshness.VehicleDetails
{
    /// <summary>
    /// All fields are readonly and set only in constructors, so pulleys are shared between
    /// collections rather than copied. Equality is by value over name, short name and value.
    /// </summary>
    [System.ComponentModel.ImmutableObject(true)]
    public class CustomPulley
    {
        private readonly double _value;

        private readonly string _name=string.Empty;
        private readonly string _shortName = string.Empty;

        #region Constructors

        [Newtonsoft.Json.JsonConstructor]
        public CustomPulley(string name, string shortName, double value)
        {
            _name = name;
            _shortName = shortName;
            _value = value;
        }

        /// <summary>
        /// Reads the layout WriteBinary produces: name, short name, then a double; the reader must
        /// be positioned at the start of that record.
        /// </summary>
        public CustomPulley(BinaryReader reader)
        {
            _name = reader.ReadString();
            _shortName = reader.ReadString();
            _value = reader.ReadDouble();
        }

        /// <summary>
        /// Expects an element with Name and ShortName attributes and a number as its text, parsed
        /// with the invariant culture so "1.5" reads the same on any locale. If an attribute is
        /// missing or the text does not parse, nothing is assigned: Name and ShortName stay empty
        /// and Value stays 0.
        /// </summary>
        public CustomPulley(XmlNode customNode)
        {
            if (customNode.Attributes != null)
            {
                var nameAttr = customNode.Attributes["Name"];
                var shortNameAttr = customNode.Attributes["ShortName"];
                if (double.TryParse(customNode.InnerText.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) && nameAttr != null && shortNameAttr != null)
                {
                    _name = nameAttr.Value;
                    _shortName = shortNameAttr.Value;
                    _value = value;
                }
            }
        }

        #endregion

        public string Name => _name;

        public string ShortName => _shortName;

        public double Value => _value;


        public override bool Equals(object obj)
        {
            return obj is CustomPulley pulley && Equals(pulley);
        }

        public bool Equals(CustomPulley other)
        {
            return string.Equals(Name, other.Name) && string.Equals(ShortName, other.ShortName) && Value.Equals(other.Value);
        }

        /// <summary>
        /// Mixes the same three fields Equals compares, using the multiply-by-397-and-xor pattern;
        /// unchecked lets the multiplication wrap instead of throwing in a checked build.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = Name != null ? Name.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ (ShortName != null ? ShortName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ Value.GetHashCode();
                return hashCode;
            }
        }

        #region Functions

        public void WriteBinary(BinaryWriter writer)
        {
            writer.Write(Name);
            writer.Write(ShortName);
            writer.Write(Value);
        }

        /// <summary>
        /// Produces &lt;Custom Name=".." ShortName=".."&gt;value&lt;/Custom&gt;, the shape the
        /// XmlNode constructor reads back; the invariant culture keeps the decimal separator a dot.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Custom");
            writer.WriteAttributeString("Name", Name);
            writer.WriteAttributeString("ShortName", ShortName);
            writer.WriteString(Value.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
        }

        /// <summary>
        /// Elements can only be created through an owner document; when parentNode has none, as
        /// when it is the XmlDocument itself, nothing is appended.
        /// </summary>
        public void AddAsChildXmlNode(XmlNode parentNode)
        {
            var doc = parentNode.OwnerDocument;
            if (doc is null){
                return;
            }
            var name = "Custom";
            var xmlNode = doc.CreateElement(name);
            xmlNode.SetAttribute("Name", Name);
            xmlNode.SetAttribute("ShortName", ShortName);
            xmlNode.InnerText = Value.ToString(CultureInfo.InvariantCulture);
            parentNode.AppendChild(xmlNode);
        }
        #endregion
    }

    public class CustomPulleyCollection:ObservableCollection<CustomPulley>
    {
        /// <summary>
        /// While true, OnCollectionChanged drops events, so a bulk Clear/Add sequence does not
        /// raise one event per item. Each bulk method resets it in finally after raising a single
        /// Reset.
        /// </summary>
        private bool _dirtyFlag;

        public CustomPulleyCollection()
        {
        }


        /// <summary>
        /// Copies item references, not the pulleys. Nothing can be subscribed yet during
        /// construction, so the per-item Add events go unheard.
        /// </summary>
        public CustomPulleyCollection(CustomPulleyCollection initialValues = null)
        {
            if(initialValues!=null)
            {
                Clear();
                foreach (var pulley in initialValues)
                {
                    Add(pulley);
                }
            }
        }


        public CustomPulleyCollection(BinaryReader reader)
        {
            ReadBinary(reader);
        }

        public CustomPulleyCollection(XmlNode pulleyParameterNode)
        {
            ReadXml(pulleyParameterNode);
        }

        /// <summary>
        /// Clear and every Add are silenced by the flag. The finally block raises one Reset through
        /// the base method directly, because the override would drop it while the flag is still
        /// set, and it does so even if enumeration throws.
        /// </summary>
        public void CopyFrom(CustomPulleyCollection source)
        {
            _dirtyFlag = true;
            try
            {
                Clear();
                foreach (var customPulley in source)
                {
                    Add(customPulley);
                }
            }
            finally 
            {
                base.OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
                _dirtyFlag = false;
            }
        }

        /// <summary>
        /// Layout: an Int32 count, then each pulley's record in order. ReadBinary relies on this
        /// count to know how many records follow.
        /// </summary>
        public void WriteBinary(BinaryWriter writer)
        {
            writer.Write(Count);
            foreach (var customPulley in this)
            {
                customPulley.WriteBinary(writer);
            }
        }

        /// <summary>
        /// Writes only the Custom elements, with no wrapping element; the caller supplies the
        /// parent.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            foreach (var customPulley in this)
            {
                customPulley.WriteXml(writer);
            }
        }

        public void ReadBinary(BinaryReader reader)
        {
            // Clear runs before the flag is set, so it raises its own Reset, and the finally block
            // raises a second one.
            Clear();
            _dirtyFlag = true;
            try
            {
                var customPulleyCount = reader.ReadInt32();

                for (var i = 0; i < customPulleyCount; i++)
                {
                    var customPulley = new CustomPulley(reader);

                    Add(customPulley);
                }
            }
            finally
            {
                base.OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
                _dirtyFlag = false;
            }
        }

        public void ReadXml(XmlNode pulleyParameterNode)
        {
            Clear();
            _dirtyFlag = true;
            try
            {
                foreach (XmlNode node in pulleyParameterNode.ChildNodes)
                {
                    if (node.NodeType != XmlNodeType.Element)
                    {
                        return;
                    }

                    // Only elements named Custom become pulleys; elements with any other name fall
                    // through the switch and are skipped.
                    switch (node.Name)
                    {
                        case "Custom":
                            var customPulley = new CustomPulley(node);
                            Add(customPulley);
                            break;
                    }

                }
            }
            finally
            {
                base.OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
                _dirtyFlag = false;
            }
        }

        /// <summary>
        /// Rebuilds the Custom children of an existing node in place. Old Custom elements are
        /// removed first so they do not pile up beside the new ones, and any other children are
        /// left untouched.
        /// </summary>
        public void UpdatePullyParametersXmlNode(XmlNode pullyParameterNode)
        {
            ClearCustomPulleysInPulleyParametersXmlNode(pullyParameterNode);
            foreach (var customPulley in this)
            {
                customPulley.AddAsChildXmlNode(pullyParameterNode);
            }
        }

        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (!_dirtyFlag)
            {
                base.OnCollectionChanged(e);
            }
        }

        #region Helpers

        /// <summary>
        /// When updating the PullyParametersNode after changes done in the range edit box, we want to clear the 
        /// custom pulley node so we only have the exported ranges there and not also the old custom ranges. That way
        /// the node is trully updated
        /// </summary>
        private static void ClearCustomPulleysInPulleyParametersXmlNode(XmlNode pullyParameterNode)
        {
            // ToList snapshots the matches before removal, since ChildNodes is a live list and
            // removing while enumerating it would skip nodes.
            var removeNodes = pullyParameterNode.ChildNodes.Cast<XmlNode>().Where(n => n.NodeType == XmlNodeType.Element && n.Name == "Custom").ToList();
            foreach (var xmlNode in removeNodes)
            {
                pullyParameterNode.RemoveChild(xmlNode);
            }
        }
        #endregion
    }

    public class Engine : IEngine
    {
        /// <summary>
        /// Set during CopyFrom, ReadBinary and ReadXml so each setter stays silent; those methods
        /// raise EngineChanged once themselves.
        /// </summary>
        private bool _notificationSuspended;



        /// <summary>
        /// The chained constructor sets the properties through SetNotifyProperty before anyone can
        /// subscribe, so no events fire. The pulley values are then copied from source into this
        /// engine's own PulleyValues.
        /// </summary>
        public Engine(IEngine source)
            :this(source.Code,source.Type,source.CylinderCount,source.Configuration,source.Position)
        {
            PulleyValues.CopyFrom(source.PulleyValues);
        }

        /// <summary>
        /// Uses the code string "NullEngineCodeType" and, through the next overload,
        /// EnginePosition.Front.
        /// </summary>
        public Engine(EngineType engine, int cylinders, EngineConfiguration configuration)
            : this("NullEngineCodeType", engine, cylinders, configuration)
        {
        }

        public Engine(string code, EngineType engineType, int cylinders, EngineConfiguration configuration)
            : this(code, engineType, cylinders, configuration, EnginePosition.Front)
        {
        }

        public Engine(string code, EngineType engineType, int cylinders, EngineConfiguration configuration,
            EnginePosition position)
        {
            Code = code;
            Type = engineType;
            CylinderCount = cylinders;
            Configuration = configuration;
            Position = position;
        }

        public Engine(BinaryReader reader, int minor, NvhFileVersion fileVersion)
        {
            ReadBinary(reader, minor, fileVersion);
        }
        public Engine(XmlElement reader)
        {
            ReadXml(reader);
        }

        public event EventHandler EngineChanged;

        
        private string _code=string.Empty;
        public string Code
        {
            get => _code;
            set => SetNotifyProperty(ref _code, value);
        }

        private EngineType _engineType;
        public EngineType Type
        {
            get => _engineType;
            set => SetNotifyProperty(ref _engineType, value);
        }

        private EnginePosition _position;
        public EnginePosition Position
        {
            get => _position;
            set => SetNotifyProperty(ref _position, value);
        }

        private int _cylinders;
        public int CylinderCount
        {
            get => _cylinders;
            set => SetNotifyProperty(ref _cylinders, value);
        }

        private EngineConfiguration _engineConfiguration;
        public EngineConfiguration Configuration
        {
            get => _engineConfiguration;
            set => SetNotifyProperty(ref _engineConfiguration, value);
        }

        /// <summary>
        /// Created once per engine and never replaced; CopyFrom and both readers fill this same
        /// instance.
        /// </summary>
        public IPulleyValues PulleyValues
        {
            get;
        } = new PulleyValues();

        /// <summary>
        /// Each assignment runs silenced, and one EngineChanged is raised after the pulley values
        /// are copied, so subscribers see the engine fully updated.
        /// </summary>
        public void CopyFrom(IEngine source)
        {
            _notificationSuspended = true;
            Code = source.Code;
            Type = source.Type;
            CylinderCount = source.CylinderCount;
            Configuration = source.Configuration;
            Position = source.Position;
            PulleyValues.CopyFrom(source.PulleyValues);
            EngineChanged?.Invoke(this, EventArgs.Empty);
            _notificationSuspended = false;
        }

        /// <summary>
        /// The field order here is the stream format: code, then type, cylinders, configuration and
        /// position as Int32s, then the pulley values. ReadBinary reads them back in the same
        /// order.
        /// </summary>
        public void WriteBinary(BinaryWriter writer)
        {
            writer.Write(Code);
            writer.Write((int)Type);
            writer.Write(CylinderCount);
            writer.Write((int)Configuration);
            writer.Write((int)Position);
            PulleyValues.WriteBinary(writer);
        }


        /// <summary>
        /// The pulley values are written after the Engine element is closed, as its sibling. This
        /// is why ReadXml reads them from the parent element rather than from inside Engine.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Engine");
            writer.WriteElementString("EngineCode", Code);
            writer.WriteElementString("EngineType", ((int)Type).ToString());
            writer.WriteElementString("Cylinders", CylinderCount.ToString());
            writer.WriteElementString("EngineConfiguration", ((int)Configuration).ToString());
            writer.WriteElementString("EnginePosition", ((int)Position).ToString());
            writer.WriteEndElement();

            PulleyValues.WriteXml(writer);
        }

        /// <summary>
        /// Streams with a minor version below 11 end after the configuration. Position and pulley
        /// values are therefore read only from 11 onward; for older streams they keep whatever they
        /// held before.
        /// </summary>
        public void ReadBinary(BinaryReader reader, int minor, NvhFileVersion fileVersion)
        {
            _notificationSuspended = true;
            Code = reader.ReadString();
            Type = (EngineType)reader.ReadInt32();
            CylinderCount = reader.ReadInt32();
            Configuration = (EngineConfiguration)reader.ReadInt32();
            if (minor >= 11)
            {
                Position = (EnginePosition)reader.ReadInt32();
                PulleyValues.ReadBinary(reader,fileVersion);
            }
            EngineChanged?.Invoke(this, EventArgs.Empty);
            _notificationSuspended = false;
        }

        /// <summary>
        /// Code, type, cylinders and configuration are reset first, so a missing Engine element or
        /// child yields an empty code, Petrol, 4 cylinders and Stright. Position is not reset and
        /// keeps its previous value when EnginePosition is absent.
        /// </summary>
        public void ReadXml(XmlElement reader)
        {
            _notificationSuspended = true;
            // code
            var node = reader.SelectSingleNode("Engine");
            Code = string.Empty;
            Type = EngineType.Petrol;
            CylinderCount = 4;
            Configuration = EngineConfiguration.Stright;
            if (node != null)
            {
                XmlNode subNode = node.SelectSingleNode("EngineCode");
                if (subNode != null)
                {
                    Code = subNode.InnerText;
                }
                subNode = node.SelectSingleNode("EngineType");
                if (subNode != null)
                {
                    // Enums are stored as their integer values. Convert.ToInt32 throws on
                    // non-numeric text, and the cast accepts numbers that match no enum name.
                    Type = (EngineType)Convert.ToInt32(subNode.InnerText);
                }
                subNode = node.SelectSingleNode("Cylinders");
                if (subNode != null)
                {
                    CylinderCount = Convert.ToInt32(subNode.InnerText);
                }
              
                subNode = node.SelectSingleNode("EngineConfiguration");
                if (subNode != null)
                {
                    Configuration = (EngineConfiguration)Convert.ToInt32(subNode.InnerText);
                }

                subNode = node.SelectSingleNode("EnginePosition");
                if (subNode != null)
                {
                    Position = (EnginePosition)Convert.ToInt32(subNode.InnerText);
                }
            }
            PulleyValues.ReadXml(reader);

            EngineChanged?.Invoke(this, EventArgs.Empty);
            _notificationSuspended = false;
        }

        /// <summary>
        /// Assigns and notifies only when the value differs. A null current value, possible here
        /// only for Code, always counts as a change. Enums and ints are compared by value through
        /// Equals.
        /// </summary>
        private void SetNotifyProperty<T>(ref T property, T value)
        {
            if (property == null || !property.Equals(value))
            {
                property = value;
                if (!_notificationSuspended)
                {
                    EngineChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
