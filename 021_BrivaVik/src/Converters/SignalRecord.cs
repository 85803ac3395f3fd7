/*
 * Fixed-layout record of five 32-bit words read from a binary stream. One word is split into mode,
 * phase and channel codes, and the others are exposed as sequence, checksum, enabled flag and
 * level.
 */
using System.IO;
using System.Runtime.InteropServices;
using BrivaVik.Signals;

namespace Converters
{
	/// <summary>
	/// Sequential layout with 4-byte packing keeps the five uint fields contiguous in declared
	/// order, twenty bytes in all.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	internal struct SignalRecord
	{
		private uint _packedType;

		private uint _sequence;

		private uint _checksum;

		private uint _enabled;

		private uint _level;

		public Matlab4Machine Mode
		{
			get
			{
				// Takes the remainder by one cached constant, subtracts the remainder by a second,
				// and divides by that second to isolate one positional field of _packedType.
				return (Matlab4Machine)((_packedType % ArrayCache.GetInt32(18) - _packedType % ArrayCache.GetInt32(87)) / ArrayCache.GetInt32(87));
			}
		}

		public Matlab4Precision Phase
		{
			get
			{
				return (Matlab4Precision)((_packedType % ArrayCache.GetInt32(71) - _packedType % ArrayCache.GetInt32(25)) / ArrayCache.GetInt32(25));
			}
		}

		public BlockKind Channel
		{
			get
			{
				// The channel is the plain remainder by the same divisor that Phase uses.
				return (BlockKind)(_packedType % ArrayCache.GetInt32(25));
			}
		}

		public uint Sequence
		{
			get
			{
				return _sequence;
			}
			set
			{
				_sequence = value;
			}
		}

		public uint Checksum
		{
			get
			{
				return _checksum;
			}
			set
			{
				_checksum = value;
			}
		}

		public bool IsEnabled
		{
			get
			{
				return _enabled == ArrayCache.GetInt32(0);
			}
			set
			{
				_enabled = (uint)((value ? 1 : 0) > ArrayCache.GetInt32(1) ? 1 : 0);
			}
		}

		public int Level
		{
			get
			{
				// Casts are unchecked, so stored values above int.MaxValue read back negative.
				return (int)_level;
			}
			set
			{
				_level = (uint)value;
			}
		}

		public SignalRecord(BinaryReader reader)
		{
			// Reads must follow the on-disk field order; a short stream makes ReadUInt32 throw
			// EndOfStreamException.
			_packedType = reader.ReadUInt32();
			_sequence = reader.ReadUInt32();
			_checksum = reader.ReadUInt32();
			_enabled = reader.ReadUInt32();
			_level = reader.ReadUInt32();
		}
	}
}
