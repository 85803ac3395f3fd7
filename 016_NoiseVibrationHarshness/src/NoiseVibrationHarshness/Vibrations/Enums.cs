/*
 * Enumerations for vibration sources, transmission and drive types, and engine layout; EnumMember
 * attributes give two engine layouts different serialized names.
 */
using System.Runtime.Serialization;

namespace NoiseVibrationHarshness.Vibrations
{
	public enum VibrationType
	{
		None = 0,
		WheelVibration = 1, 
		EngineSpeed = 2, 
		FrontWheelVibration = 3,
		AxleVibration = 4,
		RearWheelVibration = 5,
		/// <summary>
		/// Value 8 follows 5, so no member here has the value 6 or 7.
		/// </summary>
		PropshaftVibration = 8,
		/// <summary>
		/// From here each value is a single bit, 0x10 through 0x400.
		/// </summary>
		WaterPumpPulley = 0x10,
		AlternatorPully = 0x20,
		PowerSteeringPump = 0x40,
		ACPumpPully = 0x80,
		Unknown = 0x100, 
		UserDefined = 0x200, 

		CustomPulley = 0x400,
		/// <summary>
		/// 1536 is 0x400 plus 0x200, the CustomPulley and UserDefined bits together.
		/// </summary>
		CustomVibration = 1536, // 0x00000600
	}

	/// <summary>
	///		Transmission Types.
	/// </summary>
	public enum TransmissionGearType
	{
		Automatic,
		Manual,
		CVT,
		Hybrid
	}

	/// <summary>
	///	Transmission Drive Type.
	/// </summary>
	public enum TransmissionDriveType
	{
		FrontWheelDrive,
		RearWheelDrive,
		FourWheelDrive,
		AllWheelDrive,
		UnDefined
	}

	/// <summary>
	/// Engine Configuration.
	/// </summary>
	public enum EngineConfiguration
	{
		None = 0,
		[EnumMember(Value = "Inline")] Stright = 2,
		[EnumMember(Value = "VType")] VConfiguration = 3,
		Flat = 4,
	}
}
