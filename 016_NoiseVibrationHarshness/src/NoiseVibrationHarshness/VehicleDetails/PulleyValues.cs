/*
 * Holds the pulley measurements of one vehicle: five fixed pulleys, the measurement type and a
 * collection of custom pulleys. It reads and writes them as binary and XML. Every property setter
 * goes through SetField, which sets Changed and raises PulleyValuesChanged when a value really
 * changes. CopyFrom, ReadXml and ReadBinary set _copyingFrom, so their many assignments and
 * collection changes raise one event at the end instead. Each constructor clears Changed after
 * filling the values, so a newly built object reports no change.
 */
using QuavoRix;
using MelnoZa.Common.Security;
using NoiseVibrationHarshness.VibrationSettings;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Xml;

namespace NoiseVibrationHarshness.VehicleDetails
{
    public class PulleyValues : IPulleyValues
    {
        /// <summary>
        /// True while a bulk update runs. SetField and the collection handler still set Changed but
        /// hold back the event.
        /// </summary>
        private bool _copyingFrom;
        private double _crankshaft;
        private double _waterPump;
        private double _alternator;
        private double _powerSteering;
        private double _airCompressor;
        private PulleyValuesMeasurementType _pulleyValuesMeasurementType;
        public event EventHandler PulleyValuesChanged;
        private readonly CustomPulleyCollection _customPulleys;
        /// <summary>
        /// The field is a new collection built from the argument, so it is never the caller's
        /// instance. The handler is attached before any value is set.
        /// </summary>
        public PulleyValues(CustomPulleyCollection customPulleys = null)
        {
            _customPulleys = new CustomPulleyCollection(customPulleys);
            CustomPulleys.CollectionChanged += CustomPulleysOnCollectionChanged;
            PulleyValuesMeasurementType = DefaultPulleyValueMeasurementType;
            // Setting the measurement type above may have set Changed, so it is cleared here.
            Changed = false;
        }

        public PulleyValues(double crankshaft, double waterPump, double alternator, double powerSteering, double airCompressor, CustomPulleyCollection customPulleys, PulleyValuesMeasurementType pulleyValuesMeasurementType) : this(customPulleys)
        {
            Crankshaft = crankshaft;
            WaterPump = waterPump;
            Alternator = alternator;
            PowerSteering = powerSteering;
            AirCompressor = airCompressor;
            PulleyValuesMeasurementType = pulleyValuesMeasurementType;
            Changed = false;
        }

        public PulleyValues(BinaryReader reader, NvhFileVersion fileVersion) : this((CustomPulleyCollection) null)
        {
            ReadBinary(reader, fileVersion);
            Changed = false;
        }

        public PulleyValues(XmlNode xmlNode) : this((CustomPulleyCollection)null)
        {
            ReadXml(xmlNode);
            Changed = false;
        }

        public PulleyValues(IPulleyValues sourcePulleys) : this((CustomPulleyCollection)null)
        {
            CopyFrom(sourcePulleys);
            Changed = false;
        }

        /// <summary>
        /// Reads the feature "DefaultPulleyValuesMeasurementType" with "Diameter" as its fallback
        /// text and parses it like GetPulleyValuesMeasurementType(string). Without a FeaturesLookup
        /// instance the default is Diameter.
        /// </summary>
        public static PulleyValuesMeasurementType DefaultPulleyValueMeasurementType
        {
            get
            {
                FeaturesLookup instance = FeaturesLookup.GetInstance();
                if (instance != null)
                {
                    return GetPulleyValuesMeasurementType(instance.GetFeature("DefaultPulleyValuesMeasurementType", ToString(PulleyValuesMeasurementType.Diameter)));
                }
                return PulleyValuesMeasurementType.Diameter;
            }
        }

        public double Crankshaft
        {
            get
            {
                return _crankshaft;
            }
            set
            {
                SetField(ref _crankshaft, value);
            }
        }

        public double WaterPump
        {
            get
            {
                return _waterPump;
            }
            set
            {
                SetField(ref _waterPump, value);
            }
        }

        public double Alternator
        {
            get
            {
                return _alternator;
            }
            set
            {
                SetField(ref _alternator, value);
            }
        }

        public double PowerSteering
        {
            get
            {
                return _powerSteering;
            }
            set
            {
                SetField(ref _powerSteering, value);
            }
        }

        public double AirCompressor
        {
            get
            {
                return _airCompressor;
            }
            set
            {
                SetField(ref _airCompressor, value);
            }
        }

        public PulleyValuesMeasurementType PulleyValuesMeasurementType
        {
            get
            {
                return _pulleyValuesMeasurementType;
            }
            set
            {
                SetField(ref _pulleyValuesMeasurementType, value);
            }
        }

        public CustomPulleyCollection CustomPulleys
        {
            get
            {
                return _customPulleys;
            }
        }

        public bool Changed { get; private set; }

        /// <summary>
        /// Reads an int version and then five doubles in setter order, and returns the version as
        /// the pair's Value. This layout has no measurement type byte and no custom pulleys, unlike
        /// WriteBinary. Changed is not cleared, so it is true when any read value differs from
        /// zero.
        /// </summary>
        public static KeyValuePair<PulleyValues, int> Load(BinaryReader br)
        {
            int version = br.ReadInt32();
            PulleyValues pulleyValues = new PulleyValues((CustomPulleyCollection)null)
            {
                Crankshaft = br.ReadDouble(),
                WaterPump = br.ReadDouble(),
                Alternator = br.ReadDouble(),
                PowerSteering = br.ReadDouble(),
                AirCompressor = br.ReadDouble()
            };
            return new KeyValuePair<PulleyValues, int>(pulleyValues, version);
        }

        /// <summary>
        /// Copies all values and replaces the custom pulleys. Clear and AddRange fire collection
        /// changes, which only set Changed here, and one PulleyValuesChanged follows.
        /// </summary>
        public void CopyFrom(IPulleyValues source)
        {
            _copyingFrom = true;
            Crankshaft = source.Crankshaft;
            WaterPump = source.WaterPump;
            Alternator = source.Alternator;
            PowerSteering = source.PowerSteering;
            AirCompressor = source.AirCompressor;
            PulleyValuesMeasurementType = source.PulleyValuesMeasurementType;
            CustomPulleys.Clear();
            IListTools.AddRange<CustomPulley>(CustomPulleys, source.CustomPulleys);
            PulleyValuesChanged?.Invoke(this, EventArgs.Empty);
            _copyingFrom = false;
        }

        /// <summary>
        /// Writes the measurement type as one byte, then the five doubles, then the custom pulleys.
        /// ReadBinary expects this order when the file version supports both the type byte and
        /// custom pulleys.
        /// </summary>
        public void WriteBinary(BinaryWriter writer)
        {
            writer.Write((byte)PulleyValuesMeasurementType);
            writer.Write(Crankshaft);
            writer.Write(WaterPump);
            writer.Write(Alternator);
            writer.Write(PowerSteering);
            writer.Write(AirCompressor);
            CustomPulleys.WriteBinary(writer);
        }

        public void WriteXml(XmlWriter writer)
        {
            // The element name is "PullyParameter", and ReadXml and UpdateParametersXml look it up
            // by that exact spelling.
            writer.WriteStartElement("PullyParameter");
            writer.WriteAttributeString("MeasurementType", ToString(PulleyValuesMeasurementType));
            // The numbers are written with invariant-culture ToString.
            writer.WriteElementString("Crank", Crankshaft.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("WaterPump", WaterPump.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("Alternator", Alternator.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("PowerSteeringPump", PowerSteering.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("ACPump", AirCompressor.ToString(CultureInfo.InvariantCulture));
            CustomPulleys.WriteXml(writer);
            writer.WriteEndElement();
        }

        public void ReadXml(XmlNode node)
        {
            // Looks for the element as a direct child of node. When it is missing, nothing changes
            // and no event is raised.
            XmlNode node1 = node.SelectSingleNode("PullyParameter");
            if (node1 == null)
                return;
            _copyingFrom = true;
            PulleyValuesMeasurementType = GetPulleyValuesMeasurementType(node1);
            // The type just read is replaced by Diameter when the advanced powertrain editor is in
            // use.
            PulleyValuesMeasurementType = GetPulleyValuesMeasuerementType(PulleyValuesMeasurementType);
            // 0.0 is passed as the default value for each of the five pulleys.
            Crankshaft = MelnoZa.Common.XmlHelper.ReadNode(node1, "Crank", 0.0);
            WaterPump = MelnoZa.Common.XmlHelper.ReadNode(node1, "WaterPump", 0.0);
            Alternator = MelnoZa.Common.XmlHelper.ReadNode(node1, "Alternator", 0.0);
            PowerSteering = MelnoZa.Common.XmlHelper.ReadNode(node1, "PowerSteeringPump", 0.0);
            AirCompressor = MelnoZa.Common.XmlHelper.ReadNode(node1, "ACPump", 0.0);
            CustomPulleys.ReadXml(node1);
            PulleyValuesChanged?.Invoke(this, EventArgs.Empty);
            _copyingFrom = false;
        }

        public void ReadBinary(BinaryReader reader, NvhFileVersion nvhFileVersion)
        {
            _copyingFrom = true;
            // Files whose version lacks the type byte are read as Diameter.
            PulleyValuesMeasurementType = PulleyValuesMeasurementType.Diameter;
            if (nvhFileVersion.SupportsPulleySpeedValuesAsWellAsDiameterValues)
            {
                PulleyValuesMeasurementType = GetPulleyValuesMeasuerementType(reader);
            }
            PulleyValuesMeasurementType = GetPulleyValuesMeasuerementType(PulleyValuesMeasurementType);
            Crankshaft = reader.ReadDouble();
            WaterPump = reader.ReadDouble();
            Alternator = reader.ReadDouble();
            PowerSteering = reader.ReadDouble();
            AirCompressor = reader.ReadDouble();
            // Files without custom pulleys leave the collection empty rather than keeping earlier
            // entries.
            if (nvhFileVersion.SupportsCustomPulleysRatios)
            {
                CustomPulleys.ReadBinary(reader);
            }
            else
            {
                CustomPulleys.Clear();
            }
            PulleyValuesChanged?.Invoke(this, EventArgs.Empty);
            _copyingFrom = false;
        }

        /// <summary>
        /// Rewrites an existing PullyParameter element in place, reading the backing fields
        /// directly. The element and its five children must already exist, since a missing one
        /// throws a NullReferenceException here.
        /// </summary>
        public void UpdateParametersXml(XmlNode node)
        {
            XmlNode xmlNode = node.SelectSingleNode("PullyParameter");
            ((XmlElement)xmlNode).SetAttribute("MeasurementType", ToString(_pulleyValuesMeasurementType));
            xmlNode.SelectSingleNode("Crank").InnerText = _crankshaft.ToString(CultureInfo.InvariantCulture);
            xmlNode.SelectSingleNode("WaterPump").InnerText = _waterPump.ToString(CultureInfo.InvariantCulture);
            xmlNode.SelectSingleNode("Alternator").InnerText = _alternator.ToString(CultureInfo.InvariantCulture);
            xmlNode.SelectSingleNode("PowerSteeringPump").InnerText = _powerSteering.ToString(CultureInfo.InvariantCulture);
            xmlNode.SelectSingleNode("ACPump").InnerText = _airCompressor.ToString(CultureInfo.InvariantCulture);
            CustomPulleys.UpdatePullyParametersXmlNode(xmlNode);
        }

        /// <summary>
        /// A byte of 0 or 1 is cast to the enum; any larger value falls back to Diameter.
        /// </summary>
        private static PulleyValuesMeasurementType GetPulleyValuesMeasuerementType(BinaryReader reader)
        {
            byte value = reader.ReadByte();
            if (value > 1)
                return PulleyValuesMeasurementType.Diameter;
            return (PulleyValuesMeasurementType)value;
        }

        private static PulleyValuesMeasurementType GetPulleyValuesMeasuerementType(PulleyValuesMeasurementType measurementType)
        {
            // When the advanced editor is in use, Diameter is returned whatever was stored.
            if (VibrationAnalyser.UseAdvancedPowertrainEditor)
                measurementType = PulleyValuesMeasurementType.Diameter;
            return measurementType;
        }

        private static PulleyValuesMeasurementType GetPulleyValuesMeasurementType(XmlNode a)
        {
            if (a.Attributes != null)
            {
                XmlAttribute attribute = a.Attributes["MeasurementType"];
                if (attribute != null)
                    return GetPulleyValuesMeasurementType(attribute.Value);
            }
            return PulleyValuesMeasurementType.Diameter;
        }

        /// <summary>
        /// Any value other than Diameter is written as "Speed".
        /// </summary>
        private static string ToString(PulleyValuesMeasurementType a)
        {
            switch (a)
            {
                case PulleyValuesMeasurementType.Diameter:
                    return "Diameter";
                default:
                    return "Speed";
            }
        }

        private static PulleyValuesMeasurementType GetPulleyValuesMeasurementType(string a)
        {
            // The text is trimmed and lower-cased first, so " SPEED " gives Speed; unknown text
            // gives Diameter.
            a = a.Trim().ToLowerInvariant();
            switch (a)
            {
                case "speed":
                    return PulleyValuesMeasurementType.Speed;
                case "diameter":
                    return PulleyValuesMeasurementType.Diameter;
                default:
                    return PulleyValuesMeasurementType.Diameter;
            }
        }

        /// <summary>
        /// Changed is set even during a bulk update; only the event waits until the update ends.
        /// </summary>
        private void CustomPulleysOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            Changed = true;
            if (_copyingFrom)
                return;
            PulleyValuesChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// An equal value changes nothing and raises no event. For the double and enum fields used
        /// here the null check always passes, since value types are never null.
        /// </summary>
        private void SetField<T>(ref T field, T value)
        {
            if (field != null && field.Equals(value))
                return;
            field = value;
            Changed = true;
            if (_copyingFrom)
                return;
            PulleyValuesChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
