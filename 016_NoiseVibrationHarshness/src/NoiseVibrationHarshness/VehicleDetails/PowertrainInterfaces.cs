/*
 * Declares the vehicle powertrain model. IPowertrain ties together an IEngine with its
 * IPulleyValues, an ITransmission, front and rear tires and a model, and enums cover engine,
 * powertrain, pulley and tire options. Each interface raises a changed event, copies from another
 * instance and reads and writes XML. Engine, pulley and transmission also read binary using an
 * NvhFileVersion, which IVibrationSettings.CreateNvhFileVersion builds from a Version.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;
using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.VibrationSettings;
using NoiseVibrationHarshness.Vibrations;

namespace NoiseVibrationHarshness.VehicleDetails
{
	/// <summary>
	/// Members run from 0 to 3, and their names line up with FinalDriveRatio1to4,
	/// FinalDriveRatio5to6, TransferRatio and DifferentialRatio on ITransmission.
	/// </summary>
	public enum EndRatioIndexes
	{
		FinalDrive1To4,
		FinalDrive5To6,
		TransferRatio,
		RearDiffRatio,
	}

	public enum EnginePosition
	{
		Front,
		Mid,
		Rear,
	}

	public enum EngineType
	{
		Petrol,
		Diesel,
		Hybrid,
		LPG,
	}

	public enum PowertrainType
	{
		Standard,
		CVT,
		Hybrid,
	}

	/// <summary>
	/// MaximumValidValue shares value 1 with Speed, so it marks the range 0 to 1 without adding a
	/// member; because two names share 1, Enum.ToString on 1 may give either name.
	/// </summary>
	public enum PulleyValuesMeasurementType
	{
		Diameter,
		Speed,
		MaximumValidValue = Speed,
	}

	public enum TirePosition
	{
		Front,
		Rear,
	}

	public interface IEngine
	{
		event EventHandler EngineChanged;

		string Code { get; set; }
		EngineConfiguration Configuration { get; set; }
		int CylinderCount { get; set; }
		EnginePosition Position { get; set; }
		IPulleyValues PulleyValues { get; }
		EngineType Type { get; set; }

		void CopyFrom(IEngine source);
		void ReadBinary(BinaryReader reader, int minor, NvhFileVersion fileVersion);
		void ReadXml(XmlElement reader);
		void WriteBinary(BinaryWriter writer);
		void WriteXml(XmlWriter writer);
	}

	public interface IPowertrain
	{
		event EventHandler PowertrainChanged;
		event EventHandler TireChanged;

		IEngine Engine { get; }
		Tire FrontTire { get; set; }
		Model Model { get; }
		Tire RearTire { get; set; }
		ITransmission Transmission { get; }
		PowertrainType Type { get; }

		string Validate();
		void CopyFrom(IPowertrain source);
		/// <summary>
		/// Unlike the other ReadXml methods, reading a powertrain needs a
		/// TireCorrectionFactorsLookup, the same type IVibrationSettings exposes as
		/// TireCorrectionFactorLookup.
		/// </summary>
		void ReadXml(XmlElement reader, TireCorrectionFactorsLookup tireCorrectionFactorsLookup);
		void WriteBinary(BinaryWriter writer);
		void WriteXml(XmlWriter writer);
	}

	public interface IPulleyValues
	{
		event EventHandler PulleyValuesChanged;

		double AirCompressor { get; set; }
		double Alternator { get; set; }
		double Crankshaft { get; set; }
		double PowerSteering { get; set; }
		double WaterPump { get; set; }
		CustomPulleyCollection CustomPulleys { get; }
		PulleyValuesMeasurementType PulleyValuesMeasurementType { get; set; }
		bool Changed { get; }

		void CopyFrom(IPulleyValues source);
		void ReadBinary(BinaryReader reader, NvhFileVersion nvhFileVersion);
		void ReadXml(XmlNode node);
		void UpdateParametersXml(XmlNode node);
		void WriteBinary(BinaryWriter writer);
		void WriteXml(XmlWriter writer);
	}

	public interface ITransmission
	{
		event EventHandler TransmissionChanged;

		string Code { get; set; }
		double DifferentialRatio { get; set; }
		TransmissionDriveType DriveType { get; set; }
		double FinalDriveRatio1to4 { get; set; }
		double FinalDriveRatio5to6 { get; set; }
		int GearCount { get; }
		/// <summary>
		/// GearRatios is an ObservableCollection, so callers can watch its CollectionChanged event,
		/// while GearCount has no setter.
		/// </summary>
		ObservableCollection<double> GearRatios { get; }
		TransmissionGearType GearType { get; set; }
		double TransferRatio { get; set; }

		string ValidateGearRatios();
		void CopyFrom(ITransmission source);
		void ReadBinary(BinaryReader reader, int minor, NvhFileVersion fileVersion);
		void ReadXml(XmlElement reader);
		void WriteBinary(BinaryWriter writer);
		void WriteXml(XmlWriter writer);
	}
}
