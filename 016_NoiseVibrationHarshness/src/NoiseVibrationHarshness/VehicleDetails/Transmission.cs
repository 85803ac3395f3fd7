/*
 * Holds a transmission's gear ratios and four end ratios: final drive for gears 1–4, final drive
 * for gears 5–6, transfer and differential. It raises TransmissionChanged when any of them
 * changes. Property setters go through assign and collection edits through
 * notifyTransmissionChanged. Both stay silent while isPopulating is set, so CopyFrom, ReadBinary
 * and ReadXml raise one event at the end instead of one per field. The binary and XML formats
 * write the end ratios in that fixed order, and the readers map them back the same way.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using NoiseVibrationHarshness.Vibrations;
using QuavoRix;
using NoiseVibrationHarshness.VibrationSettings;
using MelnoZa.Common.Properties;

namespace NoiseVibrationHarshness.VehicleDetails
{
	public class Transmission : ITransmission
	{
        /// <summary>
        /// Written before the end ratios in the binary format. ReadBinary uses the stored count to
        /// decide how many end ratios follow.
        /// </summary>
        private const int TransferGearsCount = 4;

        /// <summary>
        /// True while a bulk load runs. It suppresses per-change events, so listeners see one event
        /// after all fields agree.
        /// </summary>
        private bool isPopulating;
        private TransmissionDriveType driveTypeField;
        private TransmissionGearType gearTypeField;
        private double differentialRatioField, _finalDriveRatio1to4, _finalDriveRatio5to6, _transferRatio;

        private string codeField = string.Empty;

        /// <summary>
        /// Guesses the drive type from endGearRatios, which must therefore hold at least four
        /// values or the indexing throws.
        /// </summary>
        public Transmission(double[] gearRatios, double[] endGearRatios, string code, TransmissionGearType gearType)
            : this(gearRatios, endGearRatios, deriveTransmissionTypeByAttemptingToGuessBasedOnGearRatios(endGearRatios), code, gearType)
		{
		}

		/// <summary>
		/// End ratios map by index: 0 to FinalDriveRatio1to4, 1 to FinalDriveRatio5to6, 2 to
		/// TransferRatio and 3 to DifferentialRatio. Any that are absent stay 0. The setters may
		/// raise TransmissionChanged here, but no handler can be attached before construction
		/// finishes.
		/// </summary>
		public Transmission(double[] gearRatios, double[] endGearRatios, TransmissionDriveType driveType, string code, TransmissionGearType gearType)
        {
            Code = code;
            DriveType = driveType;

            GearRatios = new ObservableCollection<double>(gearRatios);

            // Each end ratio is taken only when endGearRatios is long enough to hold it.
            if( endGearRatios.Length > 3 )
            {
                DifferentialRatio = endGearRatios[3];
            }

            if( endGearRatios.Length > 2 )
            {
                TransferRatio = endGearRatios[2];
            }

            if( endGearRatios.Length > 0 )
            {
                FinalDriveRatio1to4 = endGearRatios[0];
            }

            if( endGearRatios.Length > 1 )
            {
                FinalDriveRatio5to6 = endGearRatios[1];
            }

            GearType = gearType;

            // Subscribed after the collection is filled, so the initial ratios raise no event.
            GearRatios.CollectionChanged += notifyTransmissionChanged;
		}

        /// <summary>
        /// Loads from a binary stream; minor and fileVersion decide which trailing fields are read.
        /// </summary>
        public Transmission(BinaryReader reader, int minor, NvhFileVersion fileVersion)
            : this()
        {
            GearRatios = new ObservableCollection<double>();
            GearRatios.CollectionChanged += notifyTransmissionChanged;
            ReadBinary(reader, minor, fileVersion);
        }

        /// <summary>
        /// Loads from an XML element that contains a Transmition child.
        /// </summary>
        public Transmission(XmlElement reader)
            : this()
        {
            GearRatios = new ObservableCollection<double>();
            GearRatios.CollectionChanged += notifyTransmissionChanged;
            ReadXml(reader);
        }

        public Transmission(ITransmission other)
            : this()
        {
            CopyFrom(other);
        }

        private Transmission()
        {
            GearRatios = new ObservableCollection<double>();
            GearRatios.CollectionChanged += notifyTransmissionChanged;
        }

        /// <summary>
        /// The cases are checked in order with exact comparisons. [3.9, 3.9, 0, 0] is front-wheel.
        /// [3.5, 3.5, 0, 3.7] is rear-wheel, because 3.5 − 3.5 − 0 = 0. [4.1, 3.9, 1.2, 3.7] is
        /// four-wheel. [3.5, 3.2, 0, 3.7] is all-wheel. All zeros also count as rear-wheel, since
        /// the difference is zero.
        /// </summary>
        private static TransmissionDriveType deriveTransmissionTypeByAttemptingToGuessBasedOnGearRatios(double[] endGearRatios)
        {
            return endGearRatios[0] > 0 && endGearRatios[1] > 0 && endGearRatios[2] == 0 && endGearRatios[3] == 0
                       ? TransmissionDriveType.FrontWheelDrive
                       : ( endGearRatios[0] - endGearRatios[1] - endGearRatios[2] ) == 0
                             ? TransmissionDriveType.RearWheelDrive
                             : endGearRatios[0] != 0 && endGearRatios[1] != 0 && endGearRatios[2] != 0 && endGearRatios[3] != 0
                                   ? TransmissionDriveType.FourWheelDrive
                                   : endGearRatios[0] != 0 && endGearRatios[1] != 0 && endGearRatios[2] == 0 && endGearRatios[3] != 0
                                         ? TransmissionDriveType.AllWheelDrive
                                         : TransmissionDriveType.UnDefined;
        }

        /// <summary>
        /// Raised once per changed property or collection edit outside a bulk load, and once at the
        /// end of each bulk load.
        /// </summary>
        public event EventHandler TransmissionChanged;

        public string Code
        {
            get => codeField;
            set => assign(ref codeField, value);
        }

        public ObservableCollection<double> GearRatios { get; }

        public TransmissionDriveType DriveType
        {
            get => driveTypeField;
            set => assign(ref driveTypeField, value);
        }

        public TransmissionGearType GearType
        {
            get => gearTypeField;
            set => assign( ref gearTypeField, value );
        }

        public double DifferentialRatio
        {
            get => differentialRatioField;
            set => assign(ref differentialRatioField, value);
        }

		public double FinalDriveRatio1to4 
        {
            get => _finalDriveRatio1to4;
            set => assign(ref _finalDriveRatio1to4, value);
        }

		public double FinalDriveRatio5to6
        {
            get => _finalDriveRatio5to6;
            set => assign(ref _finalDriveRatio5to6, value);
        }

		public double TransferRatio
        {
            get => _transferRatio;
            set => assign(ref _transferRatio, value);
        }

        public int GearCount => GearRatios.Count;

        /// <summary>
        /// Main ratios are checked first, and end ratios only if those pass, so at most one message
        /// is returned. An empty string means both checks passed.
        /// </summary>
        public string ValidateGearRatios()
        {
            var validationError = ValidateMainGearRatios();

            if (validationError == string.Empty)
            {
                validationError = ValidateEndGearRatios();
            }

            return validationError;
        }

        /// <summary>
        /// Clear and the refill raise collection events, but isPopulating holds them back until the
        /// single event at the end.
        /// </summary>
        public void CopyFrom(ITransmission source)
        {
            isPopulating = true;

            Code = source.Code;
            DriveType = source.DriveType;

            GearType = source.GearType;

            GearRatios.Clear();
            GearRatios.AddRange(source.GearRatios);

            DifferentialRatio = source.DifferentialRatio;

            FinalDriveRatio1to4 = source.FinalDriveRatio1to4;

            FinalDriveRatio5to6 = source.FinalDriveRatio5to6;

            TransferRatio = source.TransferRatio;

            TransmissionChanged?.Invoke(this, EventArgs.Empty);

            isPopulating = false;
        }

        /// <summary>
        /// ReadBinary reads this layout back in the same order. TransferGearsCount is always 4, so
        /// all four end ratios follow it.
        /// </summary>
        public void WriteBinary(BinaryWriter writer)
        {
            writer.Write(Code);
            writer.Write((int) DriveType);

            writer.Write(GearRatios.Count);
            for (var gearIndex = 0; gearIndex < GearRatios.Count; gearIndex++)
            {
                writer.Write(GearRatios[gearIndex]);
            }

            writer.Write(TransferGearsCount);
            writer.Write(FinalDriveRatio1to4);
            writer.Write(FinalDriveRatio5to6);
            writer.Write(TransferRatio);
            writer.Write(DifferentialRatio);

            writer.Write((int) GearType);
        }

        /// <summary>
        /// Ratios are written with current-culture formatting. ReadXml turns commas into dots
        /// before an invariant parse, so values written where the separator is a comma still read
        /// back. Element names, including Transmition, must match the ones ReadXml selects.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Transmition");
            writer.WriteElementString("TransmitionCode", Code);
            writer.WriteElementString("TransmitionType", ((int) DriveType).ToString());
            writer.WriteElementString("TransmissionGearType", ( (int)GearType ).ToString());
            writer.WriteStartElement("Gears");
            for (var gearIndex = 0; gearIndex < GearRatios.Count; gearIndex++)
            {
                writer.WriteStartElement("Gear");
                writer.WriteString(GearRatios[gearIndex].ToString());
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
            writer.WriteStartElement("TransferGearing");
            writer.WriteStartElement("TransferGears");
            writer.WriteString(FinalDriveRatio1to4.ToString());
            writer.WriteEndElement();
            writer.WriteStartElement("TransferGears");
            writer.WriteString(FinalDriveRatio5to6.ToString());
            writer.WriteEndElement();
            writer.WriteStartElement("TransferGears");
            writer.WriteString(TransferRatio.ToString());
            writer.WriteEndElement();
            writer.WriteStartElement("TransferGears");
            writer.WriteString(DifferentialRatio.ToString());
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Mirrors WriteBinary. It reads as many end ratios as the stored count, up to four. The
        /// gear type exists only from minor version 6; before that it is Manual.
        /// </summary>
        public void ReadBinary(BinaryReader reader, int minor, NvhFileVersion fileVersion)
        {
            isPopulating = true;

            Code = reader.ReadString();
            DriveType = (TransmissionDriveType) reader.ReadInt32();
            var gearRatiosCount = reader.ReadInt32();

            GearRatios.Clear();
            for (var gearIndex = 0; gearIndex < gearRatiosCount; gearIndex++)
            {
                GearRatios.Add(reader.ReadDouble());
            }

            var transferGearsCount = reader.ReadInt32();
            if (transferGearsCount > 0) { FinalDriveRatio1to4 = reader.ReadDouble(); }
            if (transferGearsCount > 1) { FinalDriveRatio5to6 = reader.ReadDouble(); }
            if (transferGearsCount > 2) { TransferRatio = reader.ReadDouble(); }
            if (transferGearsCount > 3) { DifferentialRatio = reader.ReadDouble(); }

            GearType = (TransmissionGearType) ( minor >= 6 ? reader.ReadInt32() : (int) TransmissionGearType.Manual );

			if( fileVersion.CanReadCvtData( GearType ) )
			{
                NvhFileVersion.ReadCvtData( reader );
            }

            // A CVT needs at least two ratio slots. With fewer, the list becomes two zeros; for
            // example, a single stored 2.5 is replaced by [0, 0].
            if (GearType == TransmissionGearType.CVT && gearRatiosCount < 2)
            {
                GearRatios.Clear();
                GearRatios.AddRange(new double[2]);
            }

			TransmissionChanged?.Invoke(this, EventArgs.Empty);

            isPopulating = false;
        }

        /// <summary>
        /// Takes the parent element and selects its Transmition child. A missing
        /// TransmissionGearType means Manual. The TransferGearing list must hold at least four
        /// TransferGears values, or indexing it throws.
        /// </summary>
        public void ReadXml(XmlElement reader)
        {
            isPopulating = true;

            var element = reader.SelectSingleNode("Transmition");

            Code = element.SelectSingleNode("TransmitionCode").InnerText;
            DriveType = (TransmissionDriveType) Convert.ToInt32(element.SelectSingleNode("TransmitionType").InnerText);

            var selectSingleNode = element.SelectSingleNode("TransmissionGearType");
            GearType = (TransmissionGearType) ( selectSingleNode == null ? (int) TransmissionGearType.Manual : Convert.ToInt32(selectSingleNode.InnerText) );

            var gearRatiosNode = element.SelectSingleNode("Gears").SelectNodes("Gear");

            var transferGearsList = new List<double>();
            // Parses each Gear element into the main ratio list, accepting either a comma or a dot
            // as the separator.
            foreach (XmlNode transferGearNode in gearRatiosNode)
            {
                transferGearsList.Add(Convert.ToDouble(transferGearNode.InnerText.Replace(',', '.'), CultureInfo.InvariantCulture));
            }

            var endGearsNode = element.SelectSingleNode("TransferGearing").SelectNodes("TransferGears");
            var endGearsList = new List<double>();
            foreach (XmlNode gearNode in endGearsNode)
            {
                endGearsList.Add(Convert.ToDouble(gearNode.InnerText.Replace(',', '.'), CultureInfo.InvariantCulture));
            }

            // Both lists are parsed before GearRatios is touched, so a parse error leaves the
            // existing ratios unchanged.
            GearRatios.Clear();
            GearRatios.AddRange(transferGearsList.ToArray());

            var endGearRatios = endGearsList.ToArray();

            FinalDriveRatio1to4 = endGearRatios[0];
            FinalDriveRatio5to6 = endGearRatios[1];
            TransferRatio = endGearRatios[2];
            DifferentialRatio = endGearRatios[3];

            TransmissionChanged?.Invoke(this, EventArgs.Empty);

            isPopulating = false;
        }

        private string ValidateMainGearRatios()
        {
            // A sum at or below zero fails, so all-zero ratios produce the message.
            return GearRatios.Sum() <= 0 ? Resources.Transmission_ValidateGearRatios_All_the_gear_ratios_fields_are_empty : string.Empty;
        }

        private string ValidateEndGearRatios()
        {
            // Passes when the four end ratios sum to more than zero. A single positive ratio is
            // enough, for example a final drive of 3.9 with the rest 0.
            return FinalDriveRatio1to4 + FinalDriveRatio5to6 + TransferRatio + DifferentialRatio > 0
                ? string.Empty
                : Resources.Transmission_ValidateEndGearRatios_The_end_gear_ratio_fields_are_empty;
        }

        /// <summary>
        /// Stores the value and raises TransmissionChanged only when it differs, and only outside a
        /// bulk load. For a reference field that is null, the value is always stored. For value
        /// types the null test is always false, so Equals decides.
        /// </summary>
        private void assign<t>( ref t properyField, t propertyValue )
        {
            if( properyField == null ||
                !properyField.Equals( propertyValue ) )
            {
                properyField = propertyValue;

                if( !isPopulating )
                {
                    TransmissionChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Any collection change, whether add, remove, replace or clear, counts as a transmission
        /// change.
        /// </summary>
        private void notifyTransmissionChanged(object o, NotifyCollectionChangedEventArgs eventArgs)
        {
            if (!isPopulating)
            {
                TransmissionChanged?.Invoke(this, EventArgs.Empty);
            }
        }
	}
}
