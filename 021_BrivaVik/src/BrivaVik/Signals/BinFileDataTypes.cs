#region Using Directives
using System;
#endregion Using Directives

namespace BrivaVik.Signals
{
	/// <summary>
	/// Describes the internal number format of the file
	/// </summary>
	enum interalDataType
	{
		///<summary>A 64 Bit Floating-point value following the IEEE-754 double-precision standard.</summary>
		Double,

		/// <summary>A 32 Bit Floating-point value following the IEEE-754 single-precision standard.</summary>
		Single,

		/// <summary> 32 Bit Signed Integer, little-endian format.</summary>
		Signed32,

		/// <summary> 16 Bit Signed Integer, little-endian format.</summary>
		Signed16,

		/// <summary> 16-bit Unsigned Integer, little-endian format.</summary>
		Unsigned16,

		/// <summary> Byte-wide Unsigned Integer.</summary>
		Unsigned8
	}

	/// <summary>
	/// Describes the internal byte order of the file
	/// </summary>
	enum internalByteOrder
	{
		/// <summary> The most significant byte (MSB) is in the lower addressed
		/// data byte address and the least significant byte (LSB) is in the
		/// higher address. (sometimes Little Endian)</summary>
		LittleEndian,

		/// <summary> The least significant byte (LSB) is in the lower
		/// addressed data byte address and the most significant byte
		/// (MSB) is in the higher address. (sometimes Big Endian)</summary>  
		BigEndian,

		/// <summary> This format was the DEC PDP-11 16 bit floating point format.
		/// For all new  applications this format has become obsolete.
		/// This format is not supported in this version.</summary>
		DFloat,

		/// <summary> This format was the VAX-11 16 bit floating point format.
		/// For all new  applications this format has become obsolete.
		/// This format is not supported in this version.</summary>
		GFloat,

		/// <summary> This format was the CRAY 64 bit floating point format.
		/// For all new  applications this format has become obsolete.
		/// This format is not supported in this version.</summary>
		Cray
	}

}
